using BannerDisplay.General;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Xml.Serialization;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;
using Message = VideoOS.Platform.Messaging.Message;

namespace BannerDisplay.Client
{
    /// <summary>
    /// This class defines the Smart Client content of the View item plugin. 
    /// Only standard .NET Controls may be used.
    /// </summary>
    public partial class BannerDisplayViewItemUserControl : ViewItemUserControl
    {
        BannerDisplayViewItemManager _viewItemManager;
        object _themeChangedReceiver;
        private Communications Comms;
        public event EventHandler RightClickEvent;
        protected virtual void FireRightClickEvent(EventArgs e)
        {
            if (RightClickEvent != null)
            {
                RightClickEvent(this, e);
            }
        }

        public BannerDisplayViewItemUserControl(BannerDisplayViewItemManager viewItemManager)
        {
            _viewItemManager = viewItemManager;
            InitializeComponent();
            
            // Hold the scroll interval in miliseconds.
            ScrollInterval = Convert.ToInt32( AppSettingManager.GetApplicationSettingActual("ScrollRefreshInterval"));
            // Hold the time interval to display the string in ms.
            DisposeInterval = Convert.ToInt32(AppSettingManager.GetApplicationSettingActual("MessageSwitchInterval"));
            
            // A check to see if the values are default, or given.
            if (DisposeInterval < 1)
            {
                // The default is written back to the stored setting as well as to the field, so
                // the next load reads 1000 instead of falling through again.
                AppSettingManager.SetApplicattionSettingActual("MessageSwitchInterval","1000");
                DisposeInterval = 1000;
            }
            // A check to see if the values are default, or given.
            if (ScrollInterval < 1)
            {
                // The default is written back to the stored setting as well as to the field, so
                // the next load reads 100 instead of falling through again.
                AppSettingManager.SetApplicattionSettingActual("ScrollRefreshInterval", "100");
                ScrollInterval = 100;
            }
            
            // set the timers per the settings.
            tmrMove.Interval = ScrollInterval;
            // Both timers are set here, after InitializeComponent, so the stored or default values
            // replace the designer's values.
            tmrAddcnt.Interval = DisposeInterval;
        }


        // List to hold all the control data inc. text and images
        List<Control> ControlList = new List<Control>();
        // List to hold all the given messages so that they can be looped around.
        List<ChatData> MessageList = new List<ChatData>();

        /// <summary>
        /// Cap on how many messages are kept. ChatLineHandler replaces it with each new message's
        /// FeedLoopNumber.
        /// </summary>
        int MaxNoMessages = 20;
        /// <summary>
        /// Pixels moved per tick of tmrMove. DisplayMessage overwrites it with the speed of the
        /// message being shown, so the last one shown sets the speed for everything on screen.
        /// </summary>
        int speed = 1;
        
        /// <summary>
        /// RemoveControls does nothing until more than DisposeInterval milliseconds have passed
        /// since this moment.
        /// </summary>
        DateTime LastDispose = DateTime.Now;
        int ScrollInterval = 100;
        int DisposeInterval = 1000;

        // Create a flag to use in reporting Left to Right or Right to Left.
        // Not used as there is no option to use Right to left.
        bool LefttoRight = true;

        // The message currently being picked for display and the index of the next one.
        ChatData NextMessage;
        /// <summary>
        /// Index into MessageList of the next message to try. tmrAddcnt_Tick wraps it to 0 when it
        /// runs past the end, so removals from the list are tolerated.
        /// </summary>
        int NextMessageIX;

        // Flags to block movement while resizing and vice versa.
        bool resizing;
        /// <summary>
        /// Set by MoveAlong while it shifts controls. The resize methods wait for it to clear, and
        /// MoveAlong skips a tick while resizing is set.
        /// </summary>
        bool moving;

        // The left and right most positions of the displayed items.
        int LeftMost;
        /// <summary>
        /// Recomputed on every MoveAlong pass. tmrAddcnt_Tick reads LeftMost to hold back the next
        /// message until the trailing content has scrolled close enough to the left edge.
        /// </summary>
        int RightMost;

        // Counter used to tag the created controls.
        long LabelNo;

        // The view items used to switch between the banner and the banner-free views.
        ConfigItem _viewGroupItem;
        ConfigItem _viewFolderItem;
        ViewAndLayoutItem _viewAndLayoutItem;
        /// <summary>
        /// The view this control currently sits in. It is set in Init and refreshed on every
        /// display change, and it drives the switch to or from the "_NB" copy.
        /// </summary>
        ViewAndLayoutItem viewLayout;

        /// <summary>
        /// Cached result of the last ThisUserAllowed check.
        /// </summary>
        bool BannerVisible;

        
        /// <summary>
        /// Setup all the initial parameters.
        /// </summary>
        private void SetUpApplicationEventListeners()
        {
            // Comms must already exist when this runs, so Init creates it first.
            _viewItemManager.PropertyChangedEvent += ViewItemManagerPropertyChangedEvent;
            _themeChangedReceiver = EnvironmentManager.Instance.RegisterReceiver(new MessageReceiver(ThemeChangedIndicationHandler), new MessageIdFilter(MessageId.SmartClient.ThemeChangedIndication));
            if(ThisUserAllowed())
            {
                // Only permitted users subscribe to banner messages. For the others MessageList
                // stays empty and nothing scrolls.
                Comms.MessageReceived += ChatLineHandler;
            }
            // Every display change re-arms tmrSwitch, so the banner or banner-free view choice is
            // re-evaluated for the new view.
            CDisplay.DisplayChanged += new EventHandler(DisplayChangedEvent);
            
        }

        /// <summary>
        /// Remove event listeners used so that this class can be disposed.
        /// </summary>
        private void RemoveApplicationEventListeners()
        {
            _viewItemManager.PropertyChangedEvent -= ViewItemManagerPropertyChangedEvent;
            EnvironmentManager.Instance.UnRegisterReceiver(_themeChangedReceiver);
            _themeChangedReceiver = null;
            // Unsubscribing is harmless even when ThisUserAllowed never subscribed the handler.
            Comms.MessageReceived -= ChatLineHandler;
            CDisplay.DisplayChanged -= new EventHandler(DisplayChangedEvent);
            // The RemoveAll flag clears every control, but RemoveControls still only acts once
            // DisposeInterval has elapsed since LastDispose.
            RemoveControls(LefttoRight,true);
        }

        /// <summary>
        /// Start off with setting up all the event mechanisms. Then instanciate the ccontrols and themes.
        /// </summary>
        public override void Init()
        {
            // Created before the listeners because SetUpApplicationEventListeners subscribes to
            // its MessageReceived event.
            Comms = new Communications();
            SetUpApplicationEventListeners();
            // Captured before tmrSwitch starts so its first tick has a view to examine.
            viewLayout = this.WindowInformation.ViewAndLayoutItem;
            // tmrSwitch is one-shot. Its handler disables it, and it is re-armed only here and in
            // DisplayChangedEvent.
            tmrSwitch.Enabled = true;
		}

        /// <summary>
        /// Close routine.
        /// </summary>
        public override void Close()
        {
            RemoveApplicationEventListeners();
            // Any failure while clearing controls or closing Comms is swallowed so that Close
            // always completes.
            try
            {
                RemoveControls(true, false);
                Comms.Close();
                Comms = null;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Optional print method.
        /// </summary>
        public override void Print()
        {
            Print("Name of this item", "Some extra information");
        }

        /// <summary>
        /// Clicked the mouse on the open, close, next and previous buttons.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void ViewItemUserControlMouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                FireClickEvent();
            }
            else
                if (e.Button == MouseButtons.Right)
                {
                    FireRightClickEvent(e);
                }
        }

        /// <summary>
        /// Double clicked the mouse over the window button
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void ViewItemUserControlMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                FireDoubleClickEvent();
            }
        }

        /// <summary>
        /// Viewitem manager item has been updated.
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private void ViewItemManagerPropertyChangedEvent(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Method to handle theme change event
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="destination">destination</param>
        /// <param name="source">source</param>
        /// <returns>null</returns>
        private object ThemeChangedIndicationHandler(Message message, FQID destination, FQID source)
        {
            // Re-assigning the current selection state lets the base class repaint in the new
            // theme colours.
            Selected = _selected;

            return null;
        }

        /// <summary>
        /// Can the item be maximised - No. The item cannot be maximised
        /// </summary>
        public override bool Maximizable { get { return false; } }

        /// <summary>
        /// Can the item be selected - No. The item cannot be selected.
        /// </summary>
        public override bool Selectable { get { return false; } }

        public override bool Selected
        {
            get
            {
                return base.Selected;
            }
            set
            {
                base.Selected = value;
            }
        }
        /// <summary>
        /// Method to create all the new controls to hold the text and images.
        /// </summary>
        /// <param name="BannerText">The text for the banner display (properties)</param>
        /// <param name="FGColor">The text colour (properties)</param>
        /// <param name="textSize">The text size (font size in  points)</param>
        /// <param name="TextStyle">The style of text</param>
        /// <param name="BannerImage">The image to display with the banner </param>
        private void CreateControlsLeftToRight(string BannerText, string FGColor, string BGColor, int textSize, string TextStyle, Image BannerImage, int ImageWidth, int ImageHeight)
        {
            // Any failure is logged and the message is skipped for this cycle. The other controls
            // keep scrolling.
            try
            {
                // set default coordinates to mid height of the panel, and 0 point of the panel width if the list is empty.
                int Y_Coord = 10;
                int X_Coord = 10;

                // if there are items to display, find the coordinates of the last item (processed last) to position this new item.
                Control LastControl;
                // A new message is placed to the left of the last control added. That control is
                // always the previous message's PictureBox, so text and image queue up leftwards.
                if (ControlList.Count > 0)
                {
                    LastControl = ControlList.Last();

                    // Y is taken at the vertical centre of the last control, so the new label is
                    // centred on the same line.
                    Y_Coord = LastControl.Location.Y + (LastControl.Height / 2);
                    X_Coord = LastControl.Location.X;
                }
                else // if there are no items to display, use the default.
                {
                    // With nothing on screen, the new message starts with its right edge at X = 0,
                    // fully off the left edge, and scrolls in.
                    Y_Coord = panelMain.Height / 2;
                    X_Coord = 0;
                }

                // create the components and assign all the properties to the components.
                Panel MessageBackPanel = new Panel();
                Label MessageLabel = new Label();
                PictureBox PBMessage = new PictureBox();

                panelMain.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)(PBMessage)).BeginInit();
                MessageLabel.AutoSize = true;
                MessageLabel.ForeColor = Color.FromName(FGColor);
                // The back panel's ForeColor has no visible text to colour. Only the BackColor
                // lines set the banner strip colour.
                MessageBackPanel.ForeColor = Color.FromName(BGColor);
                
                MessageLabel.BackColor = Color.FromName(BGColor);
                MessageBackPanel.BackColor = Color.FromName(BGColor);
                PBMessage.BackColor = Color.FromName(BGColor);

                

                // A font name the system does not know falls back to a default family, as
                // System.Drawing does.
                MessageLabel.Font = new Font(TextStyle, textSize, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));

                MessageLabel.Name = "MessageLabel";
                MessageBackPanel.Name = "Panel1";
                MessageLabel.TabIndex = 0;
                MessageBackPanel.TabIndex = 2;
                MessageLabel.Text = BannerText;
                MessageLabel.TextAlign = ContentAlignment.MiddleCenter;

                // The PictureBox size is chosen before layout: the explicit dimensions if both are
                // positive, otherwise the image's own size. A null image throws here and leaves a
                // 1x1 box that is effectively invisible.
                PBMessage.Name = "PBMessage";
                // if given, then use the banner image size.
                // if not, use the size of the image itself. if no image, use a default of size 1. (So as not to appear if image missing)
                if ((ImageWidth > 0) && (ImageHeight > 0))
                {
                    PBMessage.Size = new System.Drawing.Size(ImageWidth, ImageHeight);
                }
                else
                {
                    try
                    {
                        PBMessage.Size = BannerImage.Size;
                    }
                    catch (Exception)
                    {
                        PBMessage.Size = new System.Drawing.Size(1, 1);
                    }
                }

                // Zoom keeps the image's aspect ratio inside whatever box size is set later.
                PBMessage.SizeMode = PictureBoxSizeMode.Zoom;
                PBMessage.TabIndex = 1;
                PBMessage.TabStop = false;

                // set the banner image. If none, then ignore.
                try
                {
                    PBMessage.Image = BannerImage;
                }
                catch (Exception)
                { }


                ((System.ComponentModel.ISupportInitialize)(PBMessage)).EndInit();

                // add the controls to the pa nel
                panelMain.Controls.Add(MessageBackPanel);
                // Controls are added panel first, so the label and image can be brought in front
                // of their background strip.
                panelMain.Controls.Add(PBMessage);
                panelMain.Controls.Add(MessageLabel);


                // Layout is resumed before positioning because the AutoSize label only reports its
                // real Width and Height after layout.
                panelMain.ResumeLayout(false);
                panelMain.PerformLayout();

                // Push the control number counter to the next control ID
                LabelNo++;

                // set the height to the same as the panel.
                MessageBackPanel.Height = panelMain.Height;

                // load the text into the label.
                MessageLabel.Location = new System.Drawing.Point(X_Coord - MessageLabel.Width, Y_Coord - (MessageLabel.Height / 2));
                // Label and panel share the number in their tags ("Label7", "Panel7").
                // rezisedContainerLefttoRight relies on this to keep a label aligned with its own
                // background.
                MessageLabel.Tag = "Label" + LabelNo.ToString();
                MessageBackPanel.Tag = "Panel" + LabelNo.ToString();

                // calculate the scale for the image
                // set the position to the left of the text.
                int OldHeight = ImageHeight;
                
                // The image is scaled to full panel height, keeping its ratio. For example, a
                // 200x100 image in a 50-high panel becomes 100x50.
                int NewHeight = panelMain.Height;

                // With no positive ImageHeight the box keeps its earlier size and is not scaled.
                if ((OldHeight > 0) && (NewHeight > 0))
                {
                    PBMessage.Height = panelMain.Height;
                    PBMessage.Width = Convert.ToInt32((decimal)ImageWidth * decimal.Divide(NewHeight, OldHeight));
                }
                PBMessage.Location = new System.Drawing.Point(X_Coord - MessageLabel.Width - (PBMessage.Width), Y_Coord - (PBMessage.Height / 2));
                // The resize methods use the "PB" tag to find images to rescale.
                PBMessage.Tag = "PB";

                // Now set the container to the same as the left most of the image, with the height as full.
                MessageBackPanel.Location = new System.Drawing.Point(PBMessage.Location.X, 0);
                // The strip spans image plus text, starting at the image's left edge.
                MessageBackPanel.Width = MessageLabel.Width + PBMessage.Width;

                // add the control to the list
                ControlList.Add(MessageBackPanel);
                // Order in ControlList is panel, label, image for every message. Both resize
                // methods walk the list in that order and depend on it.
                ControlList.Add(MessageLabel);
                ControlList.Add(PBMessage);
                



                // Z-order is raised in list order so the label and image end up above their own
                // background strip.
                MessageBackPanel.BringToFront();
                MessageBackPanel.Refresh();

                MessageLabel.BringToFront();
                MessageLabel.Refresh();

                PBMessage.BringToFront();
                PBMessage.Refresh();

                this.panelMain.Refresh();
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "BannerDisplayViewItemControl.CreateControlsLeftToRight", ex.Message + " " + ex.StackTrace, null);
            }
        }


        /// <summary>
        /// Function to move all the items along depending on direction.
        /// </summary>
        /// <param name="_LeftToRight">Direction</param>
        private void MoveAlong(bool _LeftToRight)
        {
            // if the display is currently resizing or moving, dont allow any further movement.

            if ((resizing == false) && (moving == false))
            {
                // This guard pairs with the resize methods, which set resizing and wait while
                // moving is set.
                moving = true;
                // create an offet to move the images
                int offset = 0;
                // LeftMost starts at the panel width and RightMost at 0, so any control found
                // replaces them. With no controls they stay at those values.
                LeftMost = panelMain.Width;
                RightMost = 0;

                // set the direction to move the items.
                if (_LeftToRight)
                {
                    offset = speed;
                }
                else
                {
                    offset = (speed * -1);
                }

                // only process if there are items.
                if (ControlList.Count > 0)
                {
                    // move all the items by the desired amount
                    foreach (Control ctl in ControlList)
                    {
                        Point coord = ctl.Location;
                        Point newcoord = new Point(coord.X + offset, coord.Y);

                        // Every control moves by the same offset, so a message's panel, label and
                        // image keep their spacing.
                        ctl.Location = newcoord;

                        // set the positions of the left and right most items so that we can determine when to redisply the text.
                        if (LeftMost > coord.X + offset)
                        {
                            LeftMost = coord.X + offset;
                        }
                        // RightMost is tested against a control's left edge but stored with its
                        // width added, so it holds the right edge of the last control that passed
                        // the test.
                        if (RightMost < (coord.X + offset))
                        {
                            RightMost = coord.X + offset + ctl.Width;
                        }
                    }
                    // refresh the display.
                    this.panelMain.Refresh();
                }
                moving = false;
            }

        }

        /// <summary>
        /// The third party XProtect SDK event handler.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Received Message.</param>
        private void ChatLineHandler(object sender, MessageEventArgs e)
        {
            // process the messages.
            try
            {
                // method to add the message to a dictionary so that we can extract it later.
                ChatData LookupMessage = MessageList.Find(x => (x.MessageTime == e._ChatData.MessageTime));
                // Messages are identified by MessageTime. A second message with the same time is
                // treated as an update or delete of the first, not as a new one.
                if (LookupMessage == null)
                {
                    // only add messages that carry all the needed details.
                    if (e._ChatData.Entry != null)
                    {
                        // A message missing any of text, colours, font name, image or username is
                        // silently ignored.
                        if (e._ChatData.FGColour != null && e._ChatData.BGColour != null)
                        {
                            if (e._ChatData.TextStyle != null)
                            {
                                if (e._ChatData.image != null)
                                {
                                    if (e._ChatData.Username != null)
                                    {
                                        // create a new item to store the message in to pass around the methods rather than the given
                                        // reason being that C# would overwrite the data in progress, and not necessarily the displayed item, plus its just easier.
                                        ChatData NewChatData = new ChatData
                                        {
                                            Entry = e._ChatData.Entry,
                                            FGColour = e._ChatData.FGColour,
                                            BGColour = e._ChatData.BGColour,
                                            TextSize = e._ChatData.TextSize,
                                            TextStyle = e._ChatData.TextStyle,
                                            BannerHeight = e._ChatData.BannerHeight,
                                            BannerWidth = e._ChatData.BannerWidth,
                                            speed = e._ChatData.speed,
                                            MobileSpeed = e._ChatData.MobileSpeed,
                                            RefreshRate = e._ChatData.RefreshRate,
                                            image = e._ChatData.image,
                                            imageHeight = e._ChatData.imageHeight,
                                            imageWidth = e._ChatData.imageWidth,
                                            Username = e._ChatData.Username,
                                            Emergency = e._ChatData.Emergency,
                                            ScrollRefreshInterval = e._ChatData.ScrollRefreshInterval,
                                            MessageSwitchInterval = e._ChatData.MessageSwitchInterval,
                                            FeedLoopNumber = e._ChatData.FeedLoopNumber,
                                            Cycles = e._ChatData.Cycles,
                                            Source = e._ChatData.Source,
                                            MessageTime = e._ChatData.MessageTime,
                                            Displayed = 0,
                                            Delete = false
                                        };

                                        // A copy is stored rather than the event's own object,
                                        // with Displayed reset to 0 and Delete cleared, so the
                                        // list entry is independent of the incoming instance.
                                        MessageList.Add(NewChatData);
                                        // Use some indicators within the broadcasted command
                                        // to set the timers for scrolling, displaying and numberof loops.
                                        try
                                        {
                                            // Only positive intervals from the sender are stored
                                            // and persisted. Zero or negative values keep the
                                            // current setting.
                                            if (DisposeInterval != e._ChatData.MessageSwitchInterval)
                                            {
                                                // update the time to display the items.
                                                if (e._ChatData.MessageSwitchInterval > 0)
                                                {
                                                    DisposeInterval = e._ChatData.MessageSwitchInterval;
                                                    tmrAddcnt.Interval = DisposeInterval;
                                                    AppSettingManager.SetApplicattionSettingActual("MessageSwitchInterval", e._ChatData.MessageSwitchInterval.ToString());
                                                }
                                            }

                                            if (ScrollInterval != e._ChatData.ScrollRefreshInterval)
                                            {
                                                // update the time to scroll the display.
                                                if (e._ChatData.ScrollRefreshInterval > 0)
                                                {
                                                    ScrollInterval = e._ChatData.ScrollRefreshInterval;
                                                    tmrMove.Interval = ScrollInterval;
                                                    AppSettingManager.SetApplicattionSettingActual("ScrollRefreshInterval", e._ChatData.ScrollRefreshInterval.ToString());
                                                }
                                            }
                                            // update the limit of messages to display at once.
                                            MaxNoMessages = e._ChatData.FeedLoopNumber;
                                        }
                                        catch (Exception) { }


                                        // remove a message if needed.
                                        if (MessageList.Count > MaxNoMessages)
                                        {
                                            // RemoveMessage only removes an entry under its own
                                            // stricter condition, so the list may stay above the
                                            // cap.
                                            RemoveMessage();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // if the message is found, then simply update it.
                    if (e._ChatData.Delete == true)
                    {
                        // if this is a banner removal order then remove the message from the list.
                        try
                        {
                            // The entry is only dropped from MessageList. Controls already created
                            // for it keep scrolling until RemoveControls clears them.
                            MessageList.Remove(LookupMessage);
                        }
                        catch (Exception) { }
                    }
                    else
                    {
                        if (e._ChatData.Entry != null)
                        {
                            if (e._ChatData.FGColour != null && e._ChatData.BGColour != null)
                            {
                                if (e._ChatData.TextStyle != null)
                                {
                                    if (e._ChatData.image != null)
                                    {
                                        if (e._ChatData.Username != null)
                                        {
                                            // An update overwrites every field in place. Only new
                                            // text resets Displayed to 0, so the edited message gets
                                            // its full number of cycles again; an item sent again
                                            // unchanged keeps its count.
                                            if (LookupMessage.Entry != e._ChatData.Entry)
                                                LookupMessage.Displayed = 0;
                                            LookupMessage.Entry = e._ChatData.Entry;
                                            LookupMessage.FGColour = e._ChatData.FGColour;
                                            LookupMessage.BGColour = e._ChatData.BGColour;
                                            LookupMessage.TextSize = e._ChatData.TextSize;
                                            LookupMessage.TextStyle = e._ChatData.TextStyle;
                                            LookupMessage.BannerHeight = e._ChatData.BannerHeight;
                                            LookupMessage.BannerWidth = e._ChatData.BannerWidth;
                                            LookupMessage.speed = e._ChatData.speed;
                                            LookupMessage.MobileSpeed = e._ChatData.MobileSpeed;
                                            LookupMessage.RefreshRate = e._ChatData.RefreshRate;
                                            LookupMessage.image = e._ChatData.image;
                                            LookupMessage.imageHeight = e._ChatData.imageHeight;
                                            LookupMessage.imageWidth = e._ChatData.imageWidth;
                                            LookupMessage.Username = e._ChatData.Username;
                                            LookupMessage.Emergency = e._ChatData.Emergency;
                                            LookupMessage.ScrollRefreshInterval = e._ChatData.ScrollRefreshInterval;
                                            LookupMessage.MessageSwitchInterval = e._ChatData.MessageSwitchInterval;
                                            LookupMessage.FeedLoopNumber = e._ChatData.FeedLoopNumber;
                                            LookupMessage.Cycles = e._ChatData.Cycles;
                                            LookupMessage.Source = e._ChatData.Source;
                                            LookupMessage.MessageTime = e._ChatData.MessageTime;
                                            LookupMessage.Delete = false;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "BannerDisplayViewItemControl.ChatLineHandler", ex.Message + " " + ex.StackTrace, null);
            }
        }



        /// <summary>
        /// Remove the least recently displayed item from the list when above a certain limit of active items.
        /// This should never be the case in the TimeGap display scenario 
        /// </summary>
        private void RemoveMessage()
        {
            // remove a message from the list if there are too many.
            try
            {
                // This placeholder is never in the list. If no candidate is found, Remove on it
                // does nothing.
                ChatData itemToDelete =new ChatData();
                int NumberOfItemsDisplayed = 0;
                DateTime SmallestMessageTime = DateTime.Now.AddDays(1);
                // Only messages already shown at least once with Cycles == 0 (unlimited) are
                // candidates. The oldest MessageTime among them is chosen, and among equal times
                // the entry nearest the end of the list wins, because the list is walked in
                // reverse with a strict comparison.
                foreach (var item in MessageList.Reverse<ChatData>())
                {
                    // count only those messages which have been displayed and loop without a count setting.
                    if ((item.Displayed >= 1) && (item.Cycles == 0))
                    {
                        NumberOfItemsDisplayed++;
                        // only set the item to delete it if its smaller than another value.
                        if(item.MessageTime< SmallestMessageTime)
                        {
                            SmallestMessageTime = item.MessageTime;
                            itemToDelete = item;
                        }

                    }
                }

                // remove the least recently displayed item.
                if (NumberOfItemsDisplayed > MaxNoMessages)
                {
                    MessageList.Remove(itemToDelete);
                }
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.Log(true, "BannerDisplayViewItemControl.RemoveMessage", ex.Message + " " + ex.StackTrace, null);
            }
        }

        /// <summary>
        /// Method to display the received message.
        /// </summary>
        /// <param name="_ChatData">Message to display</param>
        private void DisplayMessage(ChatData _ChatData)
        {
            // Marshals onto the UI thread because the controls created below must be owned by it.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<ChatData>(DisplayMessage), _ChatData);
            }
            else
            {
                // get the message and create a new text object to display it.
                try
                {
                    // hold the speed that this message is to move by. Each message in the list should have the same speed, i.e. no variances.
                    speed = _ChatData.speed;
                    // hold the image in the message.
                    Image BannerImage = null;

                    try
                    {
                        // A missing or undecodable image leaves BannerImage null.
                        // CreateControlsLeftToRight then falls back to a 1x1 picture box.
                        BannerImage = SerialiseAndDeserialise.Base64ToImage(_ChatData.image);
                    }
                    catch (Exception)
                    {
                        BannerImage = null;
                    }
                    // check whether we shoud add the message LeftToRight or vice versa. (no RTL option in this build)
                    if (LefttoRight)
                    {
                        // create the controls to hold the text and the image.
                        CreateControlsLeftToRight(_ChatData.Entry, _ChatData.FGColour, _ChatData.BGColour, _ChatData.TextSize, _ChatData.TextStyle, BannerImage, _ChatData.imageWidth, _ChatData.imageHeight);
                    }
                    // remove the controls from teh list if they are due for deleltion.
                    RemoveControls(LefttoRight);
                }
                catch (Exception ex)
                {

                    EnvironmentManager.Instance.Log(true, "BannerDisplayViewItemControl.DisplayMessage", ex.Message + " " + ex.StackTrace, null);
                }
            }


        }

        /// <summary>
        /// Remove controls that have scrolled out of view set the removeall flag to true to clear them all.
        /// </summary>
        private void RemoveControls(bool _LefttoRight, bool RemoveAll = false)
        {
            TimeSpan tspan = DateTime.Now - LastDispose;
            // The whole sweep, including RemoveAll, is skipped until more than DisposeInterval ms
            // have passed since LastDispose.
            if (ControlList.Count > 0 && tspan.TotalMilliseconds > DisposeInterval)
            {
                // this loop looks for items that have scrolled off the display, by 1000 points.
                bool removedControl = true;
                while (removedControl)
                {
                    removedControl = false;
                    // Removing from ControlList inside foreach would throw
                    // InvalidOperationException on the next step. Each removal therefore breaks
                    // out and restarts the scan.
                    foreach (Control ctl in ControlList)
                    {
                        if (_LefttoRight)
                        {
                            Point coord = ctl.Location;

                            // A control is only dropped once its left edge is more than 1000
                            // pixels past the right edge of the panel.
                            if ((coord.X > this.panelMain.Width + 1000) || (RemoveAll))
                            {
                                // The control is removed from the panel and disposed, with the
                                // font and image that were made for it.
                                panelMain.Controls.Remove(ctl);
                                ControlList.Remove(ctl);
                                DisposeControl(ctl);

                                // after removing a control, start the scan again to ensure that you do not get the 'Collection was modified' error.
                                removedControl = true;
                                break;
                            }
                        }
                        else
                        {
                            if ((ctl.Location.X + ctl.Width < -1000) || (RemoveAll))
                            {
                                panelMain.Controls.Remove(ctl);
                                ControlList.Remove(ctl);
                                DisposeControl(ctl);

                                // after removing a control, start the scan again to ensure that you do not get the 'Collection was modified' error.
                                removedControl = true;
                                break;
                            }
                        }

                    }
                }

            }

        }

        /// <summary>
        /// Disposes a removed message control; its label's font and its picture's image belong to
        /// it alone.
        /// </summary>
        private static void DisposeControl(Control ctl)
        {
            PictureBox picture = ctl as PictureBox;
            if (picture != null && picture.Image != null)
            {
                picture.Image.Dispose();
            }
            if (ctl is Label)
            {
                ctl.Font.Dispose();
            }
            ctl.Dispose();
        }

        /// <summary>
        /// Method used when rezising the display on a trigger event.
        /// </summary>
        private void rezisedContainerRightToLeft()
        {
            // block any movement while the resize happens.
            resizing = true;
            // These sleeps run on the calling thread. They only end once MoveAlong has cleared
            // moving.
            while (moving == true)
            {
                Thread.Sleep(10);
            }

            // re-arrange the message location depending on the new panel dimensions.
            if (ControlList.Count > 0)
            {
                int lastXcoord = 0;
                // for every item in the list
                foreach (Control ctl in ControlList)
                {
                    // if its an image, rescale it.
                    if (ctl.Tag != null)
                    {
                        // Images are rescaled to the new panel height with their ratio kept. For
                        // example, 100x50 resized to height 80 becomes 160x80.
                        if (ctl.Tag.ToString() == "PB")
                        {
                            int OldHeight = ctl.Height;
                            int NewHeight = panelMain.Height;

                            if ((OldHeight > 0) && (NewHeight > 0))
                            {
                                ctl.Height = panelMain.Height;
                                ctl.Width = Convert.ToInt32((decimal)ctl.Width * decimal.Divide(NewHeight, OldHeight));
                            }


                        }
                    }

                    // now find te location of the items. basically, add the length of the item to the X coordinate of the position.
                    // while doing this, only move off the end of the panel if its going to get cut off.
                    Point newcoord;
                    // A lastXcoord of 0 marks the first control, which keeps its X. Later controls
                    // close up to the previous right edge unless there is a gap of more than 100
                    // pixels.
                    if (lastXcoord != 0)
                    {
                        Point coord = ctl.Location;
                        if (coord.X - lastXcoord > 100)
                        {
                            newcoord = new Point(coord.X, panelMain.Height / 2 - (ctl.Height / 2));
                        }
                        else
                        {
                            newcoord = new Point(lastXcoord, panelMain.Height / 2 - (ctl.Height / 2));
                        }
                    }
                    else
                    {
                        Point coord = ctl.Location;
                        newcoord = new Point(coord.X, panelMain.Height / 2 - (ctl.Height / 2));
                    }

                    // move the item to the correct place.
                    ctl.Location = newcoord;
                    ctl.Refresh();
                    // The next control is laid out from this control's right edge.
                    lastXcoord = ctl.Location.X + ctl.Width;

                }
                this.panelMain.Refresh();
            }

            resizing = false;
        }

        /// <summary>
        /// Method used when rezising the display on a trigger event.
        /// </summary>
        private void rezisedContainerLefttoRight()
        {

            Point bgLocation = panelMain.Location;
            bool continuetext = false;
            string findLabel = "";
            // block any movement while the resize happens.
            resizing = true;
            string TitleName = "";
            while (moving == true)
            {
                Thread.Sleep(10);
            }

            // re-arrange the message location depending on the new panel dimensions.
            if (ControlList.Count > 0)
            {
                int lastXcoord = 0;
                Point newcoord;


                // for every item in the list
                foreach (Control ctl in ControlList)
                {
                    // if its an image, rescale it.
                    try
                    {
                        // Controls without a tag give an empty name and are only repositioned.
                        TitleName = ctl.Tag.ToString();
                    }
                    catch (Exception)
                    {
                        TitleName = "";
                    }
                    if (TitleName == "PB")
                    {
                        int OldHeight = ctl.Height;
                        int NewHeight = panelMain.Height;
                        
                        if ((OldHeight > 0) && (NewHeight > 0))
                        {
                            // The image takes the new panel height and its width scales by the
                            // same ratio. For example, 100x50 resized to height 80 becomes 160x80.
                            ctl.Height = panelMain.Height;
                            ctl.Width = Convert.ToInt32((decimal)ctl.Width * decimal.Divide(NewHeight, OldHeight));
                        }

                        
                    }

                    // now find te location of the items. basically, add the length of the item to the X coordinate of the position.
                    // while doing this, only move off the end of the panel if its going to get cut off.
                    if (lastXcoord == 0)
                    {
                        Point coord = ctl.Location;
                        newcoord = new Point(coord.X, panelMain.Height / 2 - (ctl.Height / 2));
                    }
                    else
                    {
                        newcoord = new Point(lastXcoord - ctl.Width, panelMain.Height / 2 - (ctl.Height / 2));
                    }

                    // move the item to the correct place.
                    
                    if(TitleName.Contains("Panel"))
                    {
                        ctl.Height = panelMain.Height;
                        continuetext = true;
                        findLabel = TitleName.Replace("Panel","");
                        // The strip's right edge, where its label ends.
                        bgLocation = new Point(newcoord.X + ctl.Width, 0);
                        ctl.Location = new Point(newcoord.X, 0);
                    }
                    else
                    {
                        if((TitleName.Contains("Label"))&&(TitleName.Replace("Label","") == findLabel) && (continuetext != false))
                        {
                            // The matching label is moved to the panel's right end, overriding the
                            // chained position, so its image follows on its left as when created.
                            newcoord.X = bgLocation.X - ctl.Width;
                            continuetext = false;
                            ctl.Location = newcoord;
                        }
                        else
                        {
                            continuetext = false;
                            ctl.Location = newcoord;
                        }
                    }
                    
                    ctl.Refresh();
                    // The next control chains from this control's left edge.
                    lastXcoord = ctl.Location.X;

                }

                // refresh the whole display.
                this.panelMain.Refresh();
            }

            resizing = false;
        }

        /// <summary>
        /// Perform the panel resizing when the main popup area size has been changed.
        /// </summary>
        private void panelMain_SizeChanged(object sender, EventArgs e)
        {
            if (LefttoRight)
            {
                rezisedContainerLefttoRight();
            }
            else
            {
                rezisedContainerRightToLeft();
            }
        }

        /// <summary>
        /// Method called to move the messages each time the timer gets to a predefined interval.
        /// </summary>
        private void tmrMove_Tick(object sender, EventArgs e)
        {
            this.MoveAlong(LefttoRight);
        }

        /// <summary>
        /// If all the messages have moved a certain amount, display the next one, and then remove the oldest one if it has moved off the screen.
        /// </summary>
        private void tmrAddcnt_Tick(object sender, EventArgs e)
        {

            // The timer is disabled while it works so a slow pass cannot overlap the next tick.
            // Every exit path below re-enables it.
            tmrAddcnt.Enabled = false;

            // if there is still content waiting off screen, do not add the next message yet.
            if (LefttoRight == true)
            {
                // No new message is added while the leftmost control is still more than 100 pixels
                // beyond the left edge, so messages do not pile up off screen.
                if (LeftMost < -100)
                {
                    tmrAddcnt.Enabled = true;
                    return;
                }
            }
            else
            {
                if (RightMost > panelMain.Width + 100)
                {
                    tmrAddcnt.Enabled = true;
                    return;
                }


            }
            // Nothing to show when the list is empty, but the timer is still re-armed below.
            if (MessageList.Count > 0)
            {
                // Want to find the first non-expired message if any exist and display it. check it has not been displayed for the given loop amount, or the next one.
                int checkedMessages = 0;
                do
                {
                    // The index wraps to the start, which also covers the list having shrunk since
                    // the last tick.
                    if (NextMessageIX > MessageList.Count-1)
                    {
                        NextMessageIX = 0;
                    }

                    // get the next message, if it cannot be found, start the loop again.


                    try
                    {
                        NextMessage = MessageList.ElementAt(NextMessageIX);
                        NextMessageIX++;
                    }
                    catch (Exception)
                    {
                        // If the index is somehow invalid, the search restarts from the first
                        // message.
                        NextMessage = MessageList.FirstOrDefault();
                        NextMessageIX= 0;
                    }

                    // This bounds the search to one pass over the list, so it ends even when every
                    // message has used up its cycles.
                    checkedMessages++;

                } while ((NextMessage.Cycles <= NextMessage.Displayed) && (NextMessage.Cycles != 0) && (checkedMessages < MessageList.Count));

                // only display the message if it has not expired.
                if ((NextMessage.Cycles == 0) || (NextMessage.Cycles > NextMessage.Displayed))
                {
                    // increment the displayed value
                    NextMessage.Displayed = NextMessage.Displayed + 1;
                    // display the message.
                    DisplayMessage(NextMessage);
                }
                RemoveControls(LefttoRight);

                // remove the temporary message container
                NextMessage = null;
            }

            // reset the timer.
            tmrAddcnt.Enabled = true;

        }


        /// <summary>
        /// Runs once per arming. A user without banner permission is moved to a banner-free copy of
        /// the view, and a permitted user is moved back to the original.
        /// </summary>
        private void tmrSwitch_Tick(object sender, EventArgs e)
        {

            // Disabled first so the view switch happens only once per display change.
            tmrSwitch.Enabled = false;
            if (!ThisUserAllowed())
            {
                CreateTempView();

            }
            else
            {
                FindOriginalView();
            }
        }

        bool ThisUserAllowed()
        {

            // The permission is read from the view item manager on each call.
            BannerVisible = _viewItemManager.ViewBanner;


            return BannerVisible;
        }

        /// <summary>
        /// Banner-free copies are named with an "_NB" suffix. For example, "Lobby_NB" maps back to
        /// "Lobby".
        /// </summary>
        private void FindOriginalView()
        {
            // avoid error
            if (viewLayout == null)
                return;

            // if this is not a banner view then dont do anything.
            if (!viewLayout.Name.Contains("NB"))
                return;
            // create a new name for the original view.
            string NewviewName = viewLayout.Name.Replace("_NB", "");
            // if its already the original then dont do anything.
            if (NewviewName == viewLayout.Name)
                return;

            // if the user is allowed to see the banner, and the current view contains NB, then switch back to the original version.

            // get a list of views.
            List<Item> FullList = ClientControl.Instance.GetViewGroupItems();
            // convert the list to an item array
            List<Item> vglist = GetItemsOfKind(FullList, Kind.View);

            // find the corresponding viewgroup item that has a matching name and select it.
            foreach (ViewAndLayoutItem item in vglist)
            {
                // The first view whose name matches is selected.
                if (item.Name == NewviewName)
                {
                    SelectView(item.FQID);
                    break;
                }
            }
        }

        /// <summary>
        /// This recurses depth-first into every folder item and returns only non-folder items of
        /// the requested kind, in tree order.
        /// </summary>
        List<Item> GetItemsOfKind(List<Item> FullList, Guid ItemKind)
        {
            List<Item> _itemList = new List<Item>();

            // runn through all the items in the list
            foreach (Item item in FullList)
            {
                // if its a folder, find the items in it, ensuring that the folder is part of the user-defined view/camera/folder structure
                if (item.FQID.FolderType != FolderType.No)
                {
                    _itemList.AddRange(GetItemsOfKind(item.GetChildren(), ItemKind));
                }
                else // if its the right item type, and part of the user-defined structure, append the item to the list which was passed in.
                {
                    // The folder check repeats the branch condition, so any non-folder item of the
                    // requested kind is added.
                    if ((item.FQID.Kind == ItemKind) && (item.FQID.FolderType == FolderType.No))
                    {
                        _itemList.Add(item);
                    }
                }
            }
            return _itemList;
        }


        /// <summary>
        /// Builds, or reuses, a copy of the current view without its banner pane. The copy sits
        /// under the temporary group "Temp_NB_Group" in the child folder "NB_Item". Any failure is
        /// swallowed and leaves the current view in place.
        /// </summary>
        private void CreateTempView()
        {
            try
            {
                string NBGroupName = "Temp_NB_Group";
                string NBFolderName = "NB_Item";

                // create the name of the banner-free copy of the current view.
                string NewviewName = viewLayout.Name.Replace("_NB", "") + "_NB";
                // if its already the banner-free copy then dont do anything.
                if (NewviewName == viewLayout.Name)
                    return;

                // get all the view items
                List<Item> FullList = ClientControl.Instance.GetViewGroupItems();
                
                bool groupExists = false;
                bool folderExists= false;

                // The existing temporary group and its folder are reused. _viewGroupItem is cleared
                // when both exist, so PropertiesModified later runs only when something was added
                // to the group.
                foreach (Item item in FullList)
                {
                    if (item.Name == NBGroupName)
                    {
                        _viewGroupItem = item as ConfigItem;
                        foreach (Item _chitem in _viewGroupItem.GetChildren())
                        {
                            if (_chitem.Name == NBFolderName)
                            {
                                folderExists = true;
                                _viewFolderItem = _chitem as ConfigItem;
                                _viewGroupItem = null;
                                break;
                            }
                        }
                        groupExists = true;
                        break;
                    }
                }
                // When the group is missing, both it and its folder are created. When only the
                // folder is missing, the folder alone is added.
                if (!groupExists)
                {
                    _viewGroupItem = (ConfigItem)ClientControl.Instance.CreateTemporaryGroupItem(NBGroupName);
                    _viewFolderItem = _viewGroupItem.AddChild(NBFolderName, Kind.View, FolderType.UserDefined);
                }
                else if (!folderExists)
                {
                    _viewFolderItem = _viewGroupItem.AddChild(NBFolderName, Kind.View, FolderType.UserDefined);
                }

                // If a copy with this name already exists it is selected and nothing new is built.
                foreach (Item _chitem in _viewFolderItem.GetChildren())
                {
                    if (NewviewName == _chitem.Name)
                    {
                        SelectView(_chitem.FQID);
                        return;
                    }
                }



                // now create the new view without the banner item.
                System.Drawing.Rectangle[] PrevView = viewLayout.Layout;
                // The banner is taken to be the last pane in the layout. Only the panes before it
                // are copied.
                int cntViewItem = PrevView.Length - 1;


                // A null result means the layout could not be rebuilt as a grid, and no view is
                // created.
                System.Drawing.Rectangle[] NewView = NewViewLayout(PrevView);

                if (NewView == null)
                    return;

                

                _viewAndLayoutItem = _viewFolderItem.AddChild(NewviewName, Kind.View, FolderType.No) as ViewAndLayoutItem; // create new item in new tree location

                _viewAndLayoutItem.Icon = Properties.Resources.BannerIcon;

                _viewAndLayoutItem.Layout = NewView;

                // Pane configurations are copied by index, so pane n of the copy gets pane n of
                // the original, without the last (banner) pane.
                for (int cnt = 0; cnt < cntViewItem; cnt++)
                {
                    _viewAndLayoutItem.InsertViewItem(cnt, viewLayout.ViewItemConfigurationString(cnt));
                }

                // set the name
                _viewAndLayoutItem.Name = NewviewName;

                // save the arrangemtn
                _viewAndLayoutItem.Save();

                // The group is only notified when this call created or extended it.
                if (_viewGroupItem != null)
                {
                    _viewGroupItem.PropertiesModified();
                }

                // set the current selected view to the same as the view just created.
                SelectView(_viewAndLayoutItem.FQID);

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Rebuilds the non-banner panes as an even grid in the 999-unit layout space. Panes with Y
        /// == 0 are counted as top-row cells and panes with X == 0 as left-column cells. For
        /// example, 4 panes plus a banner in a 2x2 grid give two of each, so cells are 499 by 499
        /// at 0 and 499.
        /// </summary>
        static System.Drawing.Rectangle[] NewViewLayout(System.Drawing.Rectangle[] PrevView)
        {
            try
            {
                // set the new view size, around a percentage of the  width
                // for an NXN view, get the biggest X and the biggest Y. (NXN)


                int columns = 0;
                int rows = 0;
                int cntViewItem = PrevView.Length - 1;
                // The last rectangle, the banner, is excluded from the counts.
                for (int cnt = 0; cnt < cntViewItem; cnt++)
                {
                    if (PrevView[cnt].Y == 0)
                    {
                        columns++;
                    }
                    if (PrevView[cnt].X == 0)
                    {
                        rows++;
                    }
                }

                int Wscreen = 999; // or default, when the view is larger.
                int Hscreen = 999; // or default when the view is larger.

                // If either count is 0, decimal.Divide throws DivideByZeroException. The catch
                // then shows a dialog and returns null.
                int cellHeight = (int)decimal.Divide(Hscreen, rows);
                int cellWidth = (int)decimal.Divide(Wscreen, columns);
                // calculate the new view size.
                System.Drawing.Rectangle[] NewView = new Rectangle[cntViewItem];
                int NewViewcounter = 0;
                for (int row = 0; row < rows; ++row)
                {
                    for (int column = 0; column < columns; ++column)
                    {
                        // The Rectangle arguments are X, Y, Width, Height. The inner index steps X
                        // by cellWidth and the outer steps Y by cellHeight.
                        NewView[NewViewcounter] = new Rectangle(column * cellWidth, row * cellHeight, cellWidth, cellHeight);
                        NewViewcounter++;
                    }
                }
                return NewView;
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.ExceptionDialog("Custom View Creation", ex);
                return null;
            }

        }

        private void SelectView(FQID ViewFQID)
        {
            try
            {
                // Screen and Window are left null so the commands act on the current window. The
                // position and size values go with the command data.
                MultiWindowCommandData mwData = new MultiWindowCommandData();
                mwData.Screen = null;
                mwData.Window = null;
                mwData.View = ViewFQID;
                mwData.X = 200;
                mwData.Y = 200;
                mwData.Height = 400;
                mwData.Width = 400;
                // The window is selected first, then the same data is reused to put the view into
                // it. Both sends are needed, in this order.
                mwData.MultiWindowCommand = "SelectWindow";
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.MultiWindowCommand, mwData));
                mwData.MultiWindowCommand = "SetViewInWindow";
                EnvironmentManager.Instance.SendMessage(new Message(MessageId.SmartClient.MultiWindowCommand, mwData), null, null);

            }
            catch (Exception) { }



        }


        private void DisplayChangedEvent(object sender, EventArgs e)
        {
            // The view is re-read because the display changed, and the switch check is re-armed
            // against it.
            viewLayout = this.WindowInformation.ViewAndLayoutItem;
            tmrSwitch.Enabled = true;
        }
    }
}
