/*
 * Drives the banner view item inside a client window whose view is a temporary five-pane layout:
 * four 500×400 panes above a full-width 1000×200 strip. Some tests start the control with Init to
 * exercise messaging and view swapping. Others call its private handlers through reflection (Call,
 * Receive, Field) to test the message list, cycle counting and disposal without its timers
 * running. Dispose closes the control only if Start ran.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BannerDisplay.Client;
using BannerDisplay.General;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Login;
using Xunit;
using static Program.Tests.BannerHelpers;

namespace Program.Tests
{
    public class ViewItemTests : IDisposable
    {
        private readonly ViewItemUserControl _control;
        private readonly ViewAndLayoutItem _view;
        private bool _started;

        public ViewItemTests()
        {
            UseUiThread();
            LoginSettingsCache.Login(@"DOMAIN\operator");
            // The display flag is shared static state, so it is switched on to make each test
            // start with the banner shown.
            CDisplay.Display = true;
            var group = (ConfigItem) ClientControl.Instance.CreateTemporaryGroupItem("Tests");
            // A fresh GUID in the name keeps views from different tests apart in the temporary
            // group.
            _view = (ViewAndLayoutItem) group.AddChild("Lobby" + Guid.NewGuid().ToString("N"), Kind.View, FolderType.No);
            _view.Layout = new[] {new Rectangle(0, 0, 500, 400), new Rectangle(500, 0, 500, 400), new Rectangle(0, 400, 500, 400), new Rectangle(500, 400, 500, 400), new Rectangle(0, 800, 1000, 200)};
            for (int i = 0; i < _view.Layout.Length; i++)
            {
                // Each pane gets the configuration string "pane i", which the copy test later
                // reads back at index 3.
                _view.InsertViewItem(i, "pane " + i);
            }
            ClientControl.Instance.MainWindow.ViewAndLayoutItem = _view;
            _control = new BannerDisplayViewItemPlugin().GenerateViewItemManager().GenerateViewItemUserControl();
            _control.WindowInformation = ClientControl.Instance.MainWindow;
            _control.Size = new Size(600, 60);
        }

        private void Start()
        {
            _control.Init();
            _started = true;
        }

        public void Dispose()
        {
            if (_started)
            {
                _control.Close();
            }
            _control.Dispose();
        }

        private List<ChatData> MessageList => Field<List<ChatData>>(_control, "MessageList");

        private bool Shows(string text)
        {
            return AllControls(_control).OfType<Label>().Any(l => l.Text == text);
        }

        [Fact]
        public void ItemsForThisUserReachTheBannerAndUpdatesAndWithdrawalsApply()
        {
            Start();
            var sender = new Communications();
            // The items go to "operator", to the full login name, to everyone, and to another
            // user; only the first three are for this user.
            Send(sender, "short name", 8, "operator");
            Send(sender, "full name", 9, @"DOMAIN\operator");
            Send(sender, "everyone", 10);
            Send(sender, "someone else", 11, "supervisor");
            Assert.True(Pump(() => MessageList.Count == 3 && Shows("short name") && Shows("full name")));
            Assert.DoesNotContain(MessageList, m => m.Entry == "someone else");
            Assert.Equal("200", AppSettingManager.GetApplicationSettingActual("MessageSwitchInterval"));

            // Resending with hour 10 replaces that entry's text, and the Delete message for hour 8
            // removes "short name", leaving two items.
            Send(sender, "everyone, updated", 10);
            sender.SendMessage(Time(8), true);
            Assert.True(Pump(() => Shows("everyone, updated") && MessageList.Count == 2));
            Assert.Equal(new[] {"everyone, updated", "full name"}, MessageList.Select(m => m.Entry).OrderBy(e => e));
            sender.Close();
        }

        private void Call(string method, params object[] arguments)
        {
            // Invokes a private instance method by name; any exception it throws comes back
            // wrapped in TargetInvocationException.
            _control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_control, arguments);
        }

        private void Receive(string entry, int hour, int cycles)
        {
            // Hands a message straight to the private handler with a null sender, bypassing
            // messaging. The hour gives the item's time, and cycles sets its cycle limit.
            Call("ChatLineHandler", null, new MessageEventArgs(new ChatData
            {
                Entry = entry, FGColour = "White", BGColour = "Blue", TextStyle = "DejaVu Sans", image = "", Username = "", Cycles = cycles, FeedLoopNumber = 1, MessageTime = Time(hour)
            }));
        }

        [Fact]
        public void PastTheCapTheOldestItemShownWithoutACycleLimitIsDropped()
        {
            // The list holds three items, all marked as shown. Adding a fourth drops the oldest
            // item without a cycle limit (hour 9), while the older hour-8 item stays because its
            // limit is 3.
            Receive("limited, oldest", 8, 3);
            Receive("shown, older", 9, 0);
            Receive("shown, newer", 10, 0);
            MessageList.ForEach(m => m.Displayed = 1);
            Receive("new", 11, 0);
            Assert.Equal(new[] {"limited, oldest", "shown, newer", "new"}, MessageList.Select(m => m.Entry));
        }

        [Fact]
        public void AnItemSentAgainUnchangedKeepsItsCycleCountAndNewTextStartsItAgain()
        {
            Receive("once", 8, 1);
            // One tick shows the single item, raising its Displayed count to 1.
            Call("tmrAddcnt_Tick", null, EventArgs.Empty);
            Assert.Equal(1, MessageList.Single().Displayed);

            // The same text sent again keeps the count at 1, while edited text resets it to 0.
            Receive("once", 8, 1);
            Assert.Equal(1, MessageList.Single().Displayed);
            Receive("once, edited", 8, 1);
            Assert.Equal(0, MessageList.Single().Displayed);
        }

        [Fact]
        public void ControlsScrolledOffTheBannerAreDisposedWithTheirImage()
        {
            Receive("gone", 8, 0);
            ChatData item = MessageList.Single();
            // The image and size are set so the tick builds a picture box, and with speed 5000 a
            // single MoveAlong call is expected to carry the controls off the banner.
            item.image = SerialiseAndDeserialise.ImageToBase64(new Bitmap(4, 4), System.Drawing.Imaging.ImageFormat.Png);
            item.TextSize = 12;
            item.speed = 5000;
            Call("tmrAddcnt_Tick", null, EventArgs.Empty);
            List<Control> shown = Field<List<Control>>(_control, "ControlList").ToList();
            Image image = shown.OfType<PictureBox>().Single().Image;

            Call("MoveAlong", true);
            // LastDispose is set to the earliest possible time, so no wait since a previous
            // disposal holds RemoveControls back.
            _control.GetType().GetField("LastDispose", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(_control, DateTime.MinValue);
            Call("RemoveControls", true, false);
            Assert.Empty(Field<List<Control>>(_control, "ControlList"));
            Assert.All(shown, c => Assert.True(c.IsDisposed));
            // A disposed GDI+ image throws ArgumentException on Width, which shows the picture's
            // image was disposed along with its control.
            Assert.Throws<ArgumentException>(() => image.Width);
        }

        [Fact]
        public void HidingTheBannerShowsACopyOfTheViewWithoutItsPaneAndShowingItShowsTheOriginal()
        {
            Start();
            // Hiding the banner swaps in a copy named with "_NB" under Temp_NB_Group/NB_Item. The
            // copy has the four upper panes re-gridded to 499 by 499 without the strip, and they
            // keep their configuration strings.
            CDisplay.Display = false;
            Assert.True(Pump(() => ClientControl.Instance.MainWindow.ViewAndLayoutItem != _view));
            ViewAndLayoutItem copy = ClientControl.Instance.MainWindow.ViewAndLayoutItem;
            Item folder = ClientControl.Instance.GetViewGroupItems().Single(g => g.Name == "Temp_NB_Group").GetChildren().Single(f => f.Name == "NB_Item");
            Assert.Contains(copy, folder.GetChildren());
            Assert.Equal(_view.Name + "_NB", copy.Name);
            Assert.Equal(new[] {new Rectangle(0, 0, 499, 499), new Rectangle(499, 0, 499, 499), new Rectangle(0, 499, 499, 499), new Rectangle(499, 499, 499, 499)}, copy.Layout);
            Assert.Equal("pane 3", copy.ViewItemConfigurationString(3));

            // Showing and hiding again reuses the same copy, so only one child with its name
            // exists.
            CDisplay.Display = true;
            Assert.True(Pump(() => ClientControl.Instance.MainWindow.ViewAndLayoutItem == _view));
            CDisplay.Display = false;
            Assert.True(Pump(() => ClientControl.Instance.MainWindow.ViewAndLayoutItem == copy));
            Assert.Single(folder.GetChildren(), c => c.Name == copy.Name);
        }

        [Fact]
        public void TheCopysGridFollowsTheOtherPanesAndNoneIsMadeWhereTheyFormNoGrid()
        {
            // NewViewLayout is private and static, and it receives the whole layout with the
            // banner rectangle last.
            MethodInfo grid = _control.GetType().GetMethod("NewViewLayout", BindingFlags.NonPublic | BindingFlags.Static);
            Rectangle banner = new Rectangle(0, 900, 1000, 100);
            var row = new[] {new Rectangle(0, 0, 333, 900), new Rectangle(333, 0, 333, 900), new Rectangle(666, 0, 334, 900), banner};
            // Three columns over a 900-high area become 333 wide and 999 high each; the third
            // column, 334 wide, is also cut to 333.
            Assert.Equal(new[] {new Rectangle(0, 0, 333, 999), new Rectangle(333, 0, 333, 999), new Rectangle(666, 0, 333, 999)}, (Rectangle[]) grid.Invoke(null, new object[] {row}));

            // Two stacked left panes beside one tall right pane form no regular grid, so null is
            // returned.
            var corner = new[] {new Rectangle(0, 0, 500, 450), new Rectangle(500, 0, 500, 900), new Rectangle(0, 450, 500, 450), banner};
            Assert.Null(grid.Invoke(null, new object[] {corner}));
        }
    }
}
