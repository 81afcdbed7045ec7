/*
 * Registers the BannerDisplay view item under its definition Id, using the definition's tree node
 * image as the icon. Each call to GenerateViewItemManager returns a new
 * BannerDisplayViewItemManager, so every placed view item gets its own manager.
 */
using System;
using System.Drawing;
using BannerDisplay.General;
using VideoOS.Platform;
using VideoOS.Platform.Client;

namespace BannerDisplay.Client
{
    public class BannerDisplayViewItemPlugin : ViewItemPlugin
    {
        public BannerDisplayViewItemPlugin()
        {
        }

        public override void Init()
        {

        }

        public override void Close()
        {

        }

        public override System.Guid Id
        {
            get
            {

                return BannerDisplayDefinition.BannerDisplayViewItemPlugin;
            }
        }

        public override Image Icon
        {
            get { return BannerDisplayDefinition.TreeNodeImage; }
        }

        public override string Name
        {
            get
            {

                return "BannerDisplay";
            }
        }

        public override ViewItemManager GenerateViewItemManager()
        {
            return new BannerDisplayViewItemManager();
        }

    }
}
