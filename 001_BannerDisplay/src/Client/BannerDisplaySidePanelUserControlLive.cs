/*
 * Drives the Live side panel checkbox that shows or hides the banner. Init turns read and write
 * permissions into the checkbox's enabled and checked state, registers for state responses, and
 * starts a background loop. That loop asks for the current banner state until a response arrives
 * or the panel closes. Each response or checkbox change posts a visibility message carrying true
 * or false as text. The volatile flags are shared between that loop, the response handler and
 * Close.
 */
using System;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Util;

namespace BannerDisplay.Client
{
    public partial class BannerDisplaySidePanelUserControlLive : SidePanelUserControl
    {
        private BannerDisplaySidePanelPluginLive _parent;
        private object _bannerStateResponseReceiver;
        private volatile bool _bGotState;
        private volatile bool _bClose;
        private bool _bAccessVisible;
        private bool _bAccessToggle;

        public BannerDisplaySidePanelUserControlLive(object parent) {
            InitializeComponent();
            _parent = parent as BannerDisplaySidePanelPluginLive;
        }

        public override void Init() {
            _bClose = false;
            try {
                SecurityAccess.CheckPermission(BannerDisplayDefinition.BannerDisplayPluginId, "GENERIC_READ");
                _bAccessVisible = true;
            }
            catch (Exception) {
                _bAccessVisible = false;
            }
            try {
                SecurityAccess.CheckPermission(BannerDisplayDefinition.BannerDisplayPluginId, "GENERIC_WRITE");
                _bAccessToggle = true;
            }
            catch (Exception) {
                _bAccessToggle = false;
            }
            // The box can only be changed with both read and write permission.
            chkDisplay.Enabled = _bAccessVisible && _bAccessToggle;
            // CheckedChanged fires only when this differs from the designer's checked default, so
            // a false state here also stores false and posts a hidden message.
            chkDisplay.Checked = GetInitialDisplayState();
            _bannerStateResponseReceiver = EnvironmentManager.Instance.RegisterReceiver(BannerStateResponseHandler, new MessageIdFilter(BannerDisplayDefinition.MessageIdBannerStateResponse));
            // Runs on a thread-pool thread so the two-second sleeps don't block Init.
            new RequestBannerStateDelegate(RequestBannerState).BeginInvoke(null, null);
        }

        private bool GetInitialDisplayState() {
            // Read without write forces shown; otherwise read with ShowBanner true gives shown,
            // and no read gives hidden.
            if (!_bAccessToggle && _bAccessVisible) {
                return true;
            }
            return _bAccessVisible && _parent.ShowBanner;
        }

        private delegate void RequestBannerStateDelegate();

        private void RequestBannerState() {
            // At most 150 requests two seconds apart, about five minutes.
            for (var i = 0; !_bGotState && !_bClose && i < 150; i++) {
                EnvironmentManager.Instance.PostMessage(
                    new VideoOS.Platform.Messaging.Message(BannerDisplayDefinition.MessageIdBannerStateRequest), MessageCommunicationManager.EndPointFQID);
                System.Threading.Thread.Sleep(2000);
            }
        }

        private object BannerStateResponseHandler(VideoOS.Platform.Messaging.Message message, FQID rec, FQID sen)
        {
            var sData = message.Data as string;
            if (string.IsNullOrEmpty(sData))
            {
                return null;
            }

            bool bShow;
            if (!Boolean.TryParse(sData,out bShow))
            {
                return null;
            }
            _bGotState = true;
            var bStateCurrent = GetInitialDisplayState();
            // A reported state that differs from the local one is overwritten, e.g. a response of
            // "False" with ShowBanner true posts "True".
            if (bStateCurrent != bShow) {
                SendBannerVisibleState(bStateCurrent);
            }
            return null;
        }

        public override void Close()
        {
            // Stops the request loop at its next check.
            _bClose = true;
            if (_bannerStateResponseReceiver != null) {
                EnvironmentManager.Instance.UnRegisterReceiver(_bannerStateResponseReceiver);
            }
        }

        private void chkDisplay_CheckedChanged(object sender, EventArgs e) {
            _parent.ShowBanner = chkDisplay.Checked;
            SendBannerVisibleState(_parent.ShowBanner);
        }

        private void SendBannerVisibleState(bool visible) {
            VideoOS.Platform.EnvironmentManager.Instance.PostMessage(
                    new VideoOS.Platform.Messaging.Message(
                        BannerDisplayDefinition.MessageIdBannerVisible, visible.ToString()), VideoOS.Platform.Messaging.MessageCommunicationManager.EndPointFQID); 
        }
    }
}
