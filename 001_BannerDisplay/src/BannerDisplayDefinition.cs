/*
 * Declares the plug-in that the platform loads: its fixed ids, the property keys of its
 * configuration item, and two message ids that set and query whether the banner is shown. Init
 * must run before anything reads the part lists. It prepares AppSettingManager, builds one of each
 * part into the lists that the properties hand out, and registers the two message handlers, which
 * read and write the shared flag CDisplay.Display. Close undoes Init in reverse order and leaves
 * the lists empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using BannerDisplay.Client;
using BannerDisplay.General;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace BannerDisplay
{
    /// <summary>
    /// The plug-in as the platform loads it: its ids, property keys and message ids, and the
    /// plugins that Init creates.
    /// </summary>
    public class BannerDisplayDefinition : PluginDefinition
    {
        /// <summary>
        /// The id under which HostForm saves the configuration item and grants rights. The other
        /// ids name the item's kind and each part, so each must stay unique.
        /// </summary>
        public static readonly Guid BannerDisplayPluginId = new Guid("8C3E2F41-6A1B-4D7E-9F20-3B5C7D9E1A24");
        /// <summary>
        /// HostForm gives the configuration item it saves this kind.
        /// </summary>
        public static readonly Guid BannerDisplayKind = new Guid("2D4F6A81-3C5E-4B7D-8E9F-1A2B3C4D5E6F");
        public static readonly Guid BannerDisplayBackgroundPlugin = new Guid("5E7A9C12-4B6D-4F81-A3C5-7D9E1B3F5A70");
        public static readonly Guid BannerDisplayViewItemPlugin = new Guid("9A1C3E57-2D4F-4A6B-8C0E-2F4A6C8E0B13");
        public static readonly Guid BannerDisplaySidePanel = new Guid("3F5B7D91-6E8A-4C2D-B4F6-8A0C2E4A6D58");
        public static readonly Guid BannerDisplayOptionsDialog = new Guid("7B9D1F35-8A2C-4E6F-9D1B-5C7E9A1C3F82");

        // Keys of the configuration item's properties: ES_ for the event server, SC_ for the client.
        public const string ES_BANNER_XML_FILE_LOCATION = "ES_BANNER_XML_FILE_LOCATION";
        public const string ES_BANNER_DEFAULT_IMAGE = "ES_BANNER_DEFAULT_IMAGE";
        public const string ES_BANNER_LOCAL_TEMP_FOLDER = "ES_BANNER_LOCAL_TEMP_FOLDER";
        public const string ES_BANNER_DEFAULT_XML_REFRESH = "ES_BANNER_DEFAULT_XML_REFRESH";
        public const string SC_BANNER_FEED_LOOP_NUMBER = "SC_BANNER_FEED_LOOP_NUMBER";
        public const string SC_BANNER_SCROLL_REFRESH_INTERVAL = "SC_BANNER_SCROLL_REFRESH_INTERVAL";
        public const string SC_BANNER_MESSAGE_SWITCH_INTERVAL = "SC_BANNER_MESSAGE_SWITCH_INTERVAL";

        /// <summary>
        /// Senders and the receivers registered in Init meet only through these strings, so both
        /// sides must use these constants rather than their own copies.
        /// </summary>
        public const string MessageIdBannerVisible = "BannerDisplay.BannerVisible";
        public const string MessageIdBannerStateRequest = "BannerDisplay.BannerStateRequest";
        /// <summary>
        /// The response carries "True" or "False" from bool.ToString. bool.TryParse also reads
        /// these forms, ignoring case.
        /// </summary>
        public const string MessageIdBannerStateResponse = "BannerDisplay.BannerStateResponse";

        /// <summary>
        /// Loaded once, from the resources, when the class is first used.
        /// </summary>
        internal static Image TreeNodeImage = Properties.Resources.Banner2;

        private readonly List<BackgroundPlugin> _backgroundPlugins = new List<BackgroundPlugin>();
        private readonly List<ViewItemPlugin> _viewItemPlugins = new List<ViewItemPlugin>();
        private readonly List<SidePanelPlugin> _sidePanelPlugins = new List<SidePanelPlugin>();
        private readonly List<OptionsDialogPlugin> _optionsDialogPlugins = new List<OptionsDialogPlugin>();
        /// <summary>
        /// Tokens that RegisterReceiver returns. They are kept only to hand back to
        /// UnRegisterReceiver in Close, and stay null until Init runs.
        /// </summary>
        private object _bannerVisibleReceiver;
        private object _bannerStateRequestReceiver;

        public override Guid Id
        {
            get { return BannerDisplayPluginId; }
        }

        public override string Name
        {
            get { return "BannerDisplay"; }
        }

        public override void Init()
        {
            // Prepares the settings store that the options page reads and writes through
            // AppSettingManager.
            AppSettingManager.InitAppSettingManager();
            // One part of each kind; HostForm always takes index 0 of each list.
            _backgroundPlugins.Add(new Background.BannerDisplayBackgroundPlugin());
            _viewItemPlugins.Add(new Client.BannerDisplayViewItemPlugin());
            _sidePanelPlugins.Add(new BannerDisplaySidePanelPluginLive());
            _optionsDialogPlugins.Add(new BannerDisplayOptionsDialogPlugin());

            // The side panel's choice reaches the view items through CDisplay.
            _bannerVisibleReceiver = EnvironmentManager.Instance.RegisterReceiver(BannerVisibleHandler, new MessageIdFilter(MessageIdBannerVisible));
            _bannerStateRequestReceiver = EnvironmentManager.Instance.RegisterReceiver(BannerStateRequestHandler, new MessageIdFilter(MessageIdBannerStateRequest));
        }

        public override void Close()
        {
            // The handlers are unregistered first and the part lists cleared after, the reverse of
            // Init.
            EnvironmentManager.Instance.UnRegisterReceiver(_bannerStateRequestReceiver);
            EnvironmentManager.Instance.UnRegisterReceiver(_bannerVisibleReceiver);
            // These are the same list instances that the properties return, so a list a caller
            // still holds also becomes empty. A later Init fills the same lists again.
            _optionsDialogPlugins.Clear();
            _sidePanelPlugins.Clear();
            _viewItemPlugins.Clear();
            _backgroundPlugins.Clear();
        }

        /// <summary>
        /// Data must be a string that bool.TryParse accepts, such as "true" or "False". Null, a
        /// non-string or any other text leaves CDisplay.Display unchanged. The handler returns null
        /// because it answers nothing through the call.
        /// </summary>
        private object BannerVisibleHandler(Message message, FQID destination, FQID sender)
        {
            bool visible;
            if (bool.TryParse(message.Data as string, out visible))
            {
                CDisplay.Display = visible;
            }
            return null;
        }

        /// <summary>
        /// Replies only to the sender of the request, by posting the state: with the banner hidden
        /// the data is "False".
        /// </summary>
        private object BannerStateRequestHandler(Message message, FQID destination, FQID sender)
        {
            EnvironmentManager.Instance.PostMessage(new Message(MessageIdBannerStateResponse, CDisplay.Display.ToString()), sender);
            return null;
        }

        /// <summary>
        /// Each of these returns the field itself, not a copy, so a caller sees exactly the parts
        /// that Init added.
        /// </summary>
        public override List<BackgroundPlugin> BackgroundPlugins
        {
            get { return _backgroundPlugins; }
        }

        public override List<ViewItemPlugin> ViewItemPlugins
        {
            get { return _viewItemPlugins; }
        }

        public override List<SidePanelPlugin> SidePanelPlugins
        {
            get { return _sidePanelPlugins; }
        }

        public override List<OptionsDialogPlugin> OptionsDialogPlugins
        {
            get { return _optionsDialogPlugins; }
        }
    }
}
