/*
 * Runs the BannerDisplay plug-in in one window by doing the work of both event server and client.
 * On load it initializes the definition and starts the background parts meant for the service. It
 * saves a configuration item naming the feed, temp folder and default image, and builds a view
 * whose last pane is the banner. The banner view item, the side panel and an Options button are
 * then hosted as ordinary controls. A multi-window command receiver reruns ShowView, so the banner
 * strip is visible only while the current view holds a banner pane. Closing undoes all of this in
 * reverse order.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BannerDisplay;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace BannerDisplayHost
{
    /// <summary>
    /// The client's window: the current view's name, the banner view item in a strip while the view
    /// holds the banner pane, the side panel, and an Options button.
    /// </summary>
    public class HostForm : Form
    {
        /// <summary>
        /// The configuration string that marks the banner's pane. ShowView compares each pane's
        /// string with it, so the view built in OnLoad must use the same text.
        /// </summary>
        private const string BannerPane = "BannerDisplay";

        private readonly string _feed;
        private readonly string _tempFolder;
        private readonly string _defaultImage;
        /// <summary>
        /// Built with the form, but its Init runs only in OnLoad.
        /// </summary>
        private readonly BannerDisplayDefinition _definition = new BannerDisplayDefinition();
        private readonly Label _viewLabel = new Label {Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter};
        private ViewItemPlugin _viewItemPlugin;
        private ViewItemUserControl _banner;
        private SidePanelPlugin _sidePanelPlugin;
        private SidePanelUserControl _sidePanel;
        private OptionsDialogPlugin _optionsPlugin;
        private object _multiWindowReceiver;

        public HostForm(string feed, string tempFolder, string defaultImage)
        {
            _feed = feed;
            _tempFolder = tempFolder;
            _defaultImage = defaultImage;
            Text = "BannerDisplay host";
            ClientSize = new Size(900, 400);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Must run first: the definition's part lists stay empty until its Init fills them.
            _definition.Init();

            // The event server's part.
            foreach (BackgroundPlugin plugin in _definition.BackgroundPlugins.Where(p => p.TargetEnvironments.Contains(EnvironmentType.Service)))
            {
                // Only background parts whose target environments include Service are started, as
                // on the event server.
                plugin.Init();
            }
            // A new ObjectId on each run, so each start saves a new configuration item.
            var item = new Item(new FQID {ServerId = EnvironmentManager.Instance.MasterSite.ServerId, ObjectId = Guid.NewGuid(), Kind = BannerDisplayDefinition.BannerDisplayKind}, "BannerDisplay");
            item.Properties[BannerDisplayDefinition.ES_BANNER_XML_FILE_LOCATION] = _feed;
            item.Properties[BannerDisplayDefinition.ES_BANNER_LOCAL_TEMP_FOLDER] = _tempFolder;
            item.Properties[BannerDisplayDefinition.ES_BANNER_DEFAULT_IMAGE] = _defaultImage;
            // Only the three ES_ keys given on the command line are set;
            // ES_BANNER_DEFAULT_XML_REFRESH is not set here.
            Configuration.Instance.SaveItemConfiguration(BannerDisplayDefinition.BannerDisplayPluginId, item);

            // The client's part: a 2x2 view with the banner as its last, bottom pane.
            var group = (ConfigItem) ClientControl.Instance.CreateTemporaryGroupItem("Operator views");
            var view = (ViewAndLayoutItem) group.AddChild("Lobby", Kind.View, FolderType.No);
            // Five panes in a space 1000 wide: four 500 by 400 cameras in two rows ending at y
            // 800, then the banner below them at 0,800, 1000 by 200.
            view.Layout = new[] {new Rectangle(0, 0, 500, 400), new Rectangle(500, 0, 500, 400), new Rectangle(0, 400, 500, 400), new Rectangle(500, 400, 500, 400), new Rectangle(0, 800, 1000, 200)};
            string[] panes = {"Camera 1", "Camera 2", "Camera 3", "Camera 4", BannerPane};
            // Pane i of the layout gets configuration string panes[i], so both arrays need the
            // same length and order; the banner is pane 4.
            for (int i = 0; i < panes.Length; i++)
            {
                view.InsertViewItem(i, panes[i]);
            }
            ClientControl.Instance.MainWindow.ViewAndLayoutItem = view;
            // Any multi-window command makes ShowView run again, whichever window or view it
            // names.
            _multiWindowReceiver = EnvironmentManager.Instance.RegisterReceiver(MultiWindowCommandHandler, new MessageIdFilter(MessageId.SmartClient.MultiWindowCommand));

            _viewItemPlugin = _definition.ViewItemPlugins[0];
            _viewItemPlugin.Init();
            // The manager is used only to create the control. The banner runs outside any pane, as
            // a 60 pixel strip docked at the bottom.
            _banner = _viewItemPlugin.GenerateViewItemManager().GenerateViewItemUserControl();
            // Ties the banner to the main window, whose view ShowView checks.
            _banner.WindowInformation = ClientControl.Instance.MainWindow;
            _banner.Dock = DockStyle.Bottom;
            _banner.Height = 60;
            _banner.Init();

            _sidePanelPlugin = _definition.SidePanelPlugins[0];
            _sidePanelPlugin.Init();
            _sidePanel = _sidePanelPlugin.GenerateUserControl();
            _sidePanel.Init();
            _optionsPlugin = _definition.OptionsDialogPlugins[0];
            _optionsPlugin.Init();
            var options = new Button {Text = "Options", Dock = DockStyle.Top};
            options.Click += (sender, args) => ShowOptions();
            var side = new Panel {Dock = DockStyle.Right, Width = 280};
            _sidePanel.Dock = DockStyle.Top;
            side.Controls.Add(options);
            // Docked controls are laid out from the last added to the first, so the side panel,
            // added after the Options button, sits above it.
            side.Controls.Add(_sidePanel);

            // By the same rule the banner takes the full bottom strip, the side panel the right
            // edge above it, and the Fill label, added first, takes what is left.
            Controls.Add(_viewLabel);
            Controls.Add(side);
            Controls.Add(_banner);
            // Runs once all controls exist, because it sets the banner's visibility.
            ShowView();
        }

        private object MultiWindowCommandHandler(Message message, FQID destination, FQID source)
        {
            var data = (MultiWindowCommandData) message.Data;
            // Writes the command and the view's name to the console. It then refreshes from the
            // main window's view, whatever window the command named.
            Console.WriteLine("{0} {1}", data.MultiWindowCommand, ClientControl.Instance.GetView(data.View).Name);
            ShowView();
            return null;
        }

        private void ShowView()
        {
            ViewAndLayoutItem view = ClientControl.Instance.MainWindow.ViewAndLayoutItem;
            // True when some pane's configuration string equals BannerPane; for Lobby, pane 4
            // matches, so the strip shows. Only as many panes as Layout has are checked.
            _banner.Visible = Enumerable.Range(0, view.Layout.Length).Any(i => view.ViewItemConfigurationString(i) == BannerPane);
            // For Lobby the label reads "View Lobby: 0,0 500x400 500,0 500x400 0,400 500x400
            // 500,400 500x400 0,800 1000x200".
            _viewLabel.Text = "View " + view.Name + ": " + string.Join(" ", view.Layout.Select(r => r.X + "," + r.Y + " " + r.Width + "x" + r.Height));
        }

        private void ShowOptions()
        {
            // A new page on each call. It is initialized before the dialog takes its size: a 440
            // by 112 page gives a 440 by 152 dialog, with OK at 350,120.
            OptionsDialogUserControl page = _optionsPlugin.GenerateUserControl();
            page.Init();
            using (var dialog = new Form {Text = _optionsPlugin.Name, ClientSize = new Size(page.Width, page.Height + 40)})
            {
                var ok = new Button {Text = "OK", Location = new Point(page.Width - 90, page.Height + 8)};
                ok.Click += (sender, args) =>
                {
                    // The dialog closes only when SaveChanges returns true; otherwise it stays
                    // open. Closing it with the window's own close box skips SaveChanges.
                    if (_optionsPlugin.SaveChanges())
                    {
                        dialog.DialogResult = DialogResult.OK;
                    }
                };
                dialog.Controls.Add(page);
                dialog.Controls.Add(ok);
                dialog.ShowDialog(this);
            }
            // Runs once the dialog has ended, however it was closed.
            page.Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Each control closes before its plugin, and the client parts go before the receiver,
            // the background parts and the definition.
            _sidePanel.Close();
            _sidePanelPlugin.Close();
            _banner.Close();
            _viewItemPlugin.Close();
            _optionsPlugin.Close();
            EnvironmentManager.Instance.UnRegisterReceiver(_multiWindowReceiver);
            // Enumerable.Reverse yields the parts in reverse order without changing the
            // definition's list; List.Reverse would reverse that list in place.
            foreach (BackgroundPlugin plugin in Enumerable.Reverse(_definition.BackgroundPlugins))
            {
                plugin.Close();
            }
            // Last, because its Close unregisters its handlers and empties the lists that the
            // loops above read.
            _definition.Close();
            base.OnFormClosing(e);
        }
    }
}
