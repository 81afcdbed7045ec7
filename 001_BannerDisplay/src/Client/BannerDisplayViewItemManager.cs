using VideoOS.Platform.Client;

namespace BannerDisplay.Client
{
    /// <summary>
    /// Manager of one banner view item; the banner is to be shown while CDisplay says so.
    /// </summary>
    public class BannerDisplayViewItemManager : ViewItemManager
    {
        public bool ViewBanner
        {
            get { return CDisplay.Display; }
        }

        public override ViewItemUserControl GenerateViewItemUserControl()
        {
            return new BannerDisplayViewItemUserControl(this);
        }
    }
}
