/*
 * Wraps the platform's message channel to one server so that banners can be sent and received and
 * online users tracked. The constructor starts and fetches the channel, registers four handlers,
 * and records the logged-in user's full and short names. Outgoing banners are packed into
 * ChatData, with the image as base64, and sent under one message id; deletions send only a time
 * and a Delete flag. Incoming banner lines are raised through MessageReceived only when they are
 * addressed to this user or to nobody. ConnectedClientList is rebuilt from who-are-online
 * responses, and UserAdded is raised for each new entry; Close unregisters the handlers.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Login;
using System.Collections.ObjectModel;

namespace BannerDisplay.General
{
    public class Communications
    {
        /// <summary>
        /// The sender and the filter registered in the constructor both use this id, so a banner
        /// line reaches ChatLineHandler only when the two ids match.
        /// </summary>
        internal static string MessageIdChatLine = "BannerMessages.Line";
        public event EventHandler<MessageEventArgs> MessageReceived;
        public event EventHandler UserAdded;
        //local members
        private Object _whoAreOnlineResponseFilter;
        /// <summary>
        /// RegisterCommunicationFilter returns these handles, and they are kept so that Close can
        /// unregister each filter.
        /// </summary>
        private Object _newEndPointFilter;
        private Object _endPointTableChangedFilter;
        private Object _chatLineFilter;
        /// <summary>
        /// Holds the last who-are-online payload. It is overwritten on every response, and becomes
        /// null when the data is of another type.
        /// </summary>
        internal Collection<EndPointIdentityData> AllEndPoints = null;
        private MessageCommunication _messageCommunication;
        private EventArgs EventDetails = new EventArgs();

        /// <summary>
        /// Full login name, for example "DOMAIN\ann"; _myShortName keeps only "ann", or stays ""
        /// when the name has no backslash.
        /// </summary>
        private string _myName = "";
        private string _myShortName = "";

        // List that will hold any connected users
        public List<string> ConnectedClientList = new List<string>();
        
        /// <summary>
        /// Create a new instance of the General Communication functions
        /// </summary>

        public Communications()
        {
            // Any failure here shows an exception dialog instead of throwing, so the object can
            // still be created with only some filters registered.
            try
            {
                //Start the Message Comms and register the message Types
                MessageCommunicationManager.Start(EnvironmentManager.Instance.MasterSite.ServerId);
                //Get the Communication Object
                _messageCommunication = MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId);

                //Register for the connection status change events

                _messageCommunication.ConnectionStateChangedEvent += new EventHandler(this._messageCommunication_ConnectionStateChangedEvent);
                
                //Establish a comms object with the below response handlers for the various messages
                _whoAreOnlineResponseFilter = _messageCommunication.RegisterCommunicationFilter(WhoAreOnlineResponseHandler, new CommunicationIdFilter(MessageCommunication.WhoAreOnlineResponse));
                _newEndPointFilter = _messageCommunication.RegisterCommunicationFilter(NewEndPointHandler, new CommunicationIdFilter(MessageCommunication.NewEndPointIndication));
                _endPointTableChangedFilter = _messageCommunication.RegisterCommunicationFilter(EndPointTableChangedHandler, new CommunicationIdFilter(MessageCommunication.EndPointTableChangedIndication));
                _chatLineFilter = _messageCommunication.RegisterCommunicationFilter(ChatLineHandler, new CommunicationIdFilter(Communications.MessageIdChatLine));

                // The user name comes from the cached login settings of the master site, the same
                // site whose server id opened the channel.
                LoginSettings loginSettings = LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite);
                _myName = loginSettings.UserName;
                EnvironmentManager.Instance.Log(false, "Communications", "This User: " + _myName, null);
                // For "DOMAIN\ann", Split gives ["DOMAIN", "ann"] and index 1 is kept; for "A\B\C"
                // the short name would be "B".
                if (_myName.Contains("\\"))
                {
                    _myShortName = _myName.Split('\\')[1];
                }
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.ExceptionDialog("Communications.Constructor", ex);
            }
        }

        public void Close()
        {
            //Un register the communications filters
            _messageCommunication.ConnectionStateChangedEvent -= new EventHandler(this._messageCommunication_ConnectionStateChangedEvent);
            // Each handle from the constructor is passed back; the fields are then nulled so the
            // handles are not reused.
            _messageCommunication.UnRegisterCommunicationFilter(_whoAreOnlineResponseFilter);
            _messageCommunication.UnRegisterCommunicationFilter(_newEndPointFilter);
            _messageCommunication.UnRegisterCommunicationFilter(_endPointTableChangedFilter);
            _messageCommunication.UnRegisterCommunicationFilter(_chatLineFilter);
            _chatLineFilter = null;
            _whoAreOnlineResponseFilter = _newEndPointFilter = _endPointTableChangedFilter = null;
        }

        #region Messages
        //Connection State Changed Event Handler
        private void _messageCommunication_ConnectionStateChangedEvent(object sender, EventArgs e)
        {
            //Check if the State Change is a connect
            if (_messageCommunication.IsConnected)
            {
                //Who's Online Check
                bool success = false;
                // Retries every 5 seconds until the who-are-online request is transmitted. This
                // blocks the thread that raised the event until it succeeds.
                while (success == false)
                {
                    try
                    {
                        _messageCommunication.TransmitMessage(new Message(MessageCommunication.WhoAreOnlineRequest));
                    }
                    catch (Exception)
                    {
                        //If the comms is down, wait
                        System.Threading.Thread.Sleep(5000);
                        continue;
                    }
                    break; //Completed the Transmit without problem
                }
            }
            else
            {
                // Only logs. Outgoing sends made while disconnected still reach TransmitMessage,
                // and their failures are reported by SendMessage itself.
                EnvironmentManager.Instance.Log(false, "Communications", "Server NOT Connected, No Messages can be sent", null);
            }
        }

        public object ChatLineHandler( Message message, FQID dest, FQID source)
        {
            //process the incoming Message
            ChatData ChatInfo = message.Data as ChatData;
            // Payloads that are not ChatData are ignored. The handler always returns null, because
            // no reply is sent.
            if (ChatInfo != null)
            {
                // A banner for a named user is delivered only if it matches the full or the short
                // login name, so a name with or without the server prefix both work.
                if ((ChatInfo.Username == _myShortName) || (ChatInfo.Username == _myName))
                {
                    OnMessageReceived(new MessageEventArgs(ChatInfo));
                }
                else if ((ChatInfo.Username == "") || (ChatInfo.Username == null))
                {
                    OnMessageReceived(new MessageEventArgs(ChatInfo));
                }
            }
            return null;
        }

        // Invoke the MessageRecieved event
        protected virtual void OnMessageReceived(MessageEventArgs e)
        {
            // With no subscribers the message is dropped silently.
            if (MessageReceived != null)
            {
                MessageReceived(this, e);
            }
        }

        //Who are online Response Message Handler - Response to Who are online request message is sent by the server
        //in response to a who are online request message or to the Server initiated  WhoAreOnlineIndication message
        private object WhoAreOnlineResponseHandler(Message message, FQID dest, FQID source)
        {
            //process the incoming message
            Collection<EndPointIdentityData> WhoAreOnlineIndicationData = message.Data as Collection<EndPointIdentityData>;
            // The field is set before the null check, so a malformed response clears AllEndPoints
            // but leaves ConnectedClientList as it was.
            AllEndPoints = WhoAreOnlineIndicationData;
            if (WhoAreOnlineIndicationData != null)
            { //If its a valid message
                //Clear the existing list
                ConnectedClientList.Clear();
            
                // Because the list was just cleared, every distinct user in the response counts as
                // new, and UserAdded fires once for each.
                foreach (EndPointIdentityData identityData in WhoAreOnlineIndicationData)
                {
                    //Add the User
                    AddUser(identityData);
                }
            }
            return null;
        }

        private void AddUser(EndPointIdentityData endPointIdentityData)
        {
            string strIdentityName = endPointIdentityData.IdentityName;
            //Get rid of ServerName in the username
            if (strIdentityName.Contains("\\"))
            {
                // This drops the server prefix, as in the constructor.
                strIdentityName = strIdentityName.Split('\\')[1];
            }
            // The entry gets the endpoint's server type in brackets, with a trailing space, for
            // example "ann (type) ". The same user on two server types gives two entries.
            strIdentityName = strIdentityName + " (" + endPointIdentityData.EndPointFQID.ServerId.ServerType + ") ";

            // Duplicates are skipped, so UserAdded fires only when the list actually grows.
            if (!ConnectedClientList.Contains(strIdentityName))
            {
                ConnectedClientList.Add(strIdentityName);
                OnUserAdded(System.EventArgs.Empty);
            }
        }

        // Invoke the UserAdded event
        protected virtual void OnUserAdded(System.EventArgs e)
        {
            if (UserAdded != null)
            {
                UserAdded(this, e);
            }
        }

        //New End Point Handler - This indicates a new comms endpoint
        private object NewEndPointHandler(Message message, FQID dest, FQID source)
        {
            //process the incoming message
            EndPointIdentityData NewEntityIndicationData = message.Data as EndPointIdentityData;

            //Add the user
            AddUser(NewEntityIndicationData);
            return null;
        }

        //End Point Table Changed Handler - This indicates an existing comms endpoint has disconnected
        private object EndPointTableChangedHandler(Message message, FQID dest, FQID source)
        {
            //Query Who is online
            _messageCommunication.TransmitMessage(new Message(MessageCommunication.WhoAreOnlineRequest));
            return null;
        }

        /// <summary>
        /// Sends a deletion. Only the source, MessageTime and Delete are set, so receivers must
        /// identify the banner by its MessageTime. CProcessRSSFeed calls this for each time that
        /// has dropped out of its loop.
        /// </summary>
        public void SendMessage(DateTime _MessageTime, bool _Delete)
         {
             ChatData ChatInfo = new ChatData();
             
             ChatInfo.Source = new EndPointIdentityData();
             ChatInfo.Source.IdentityName = _myName;
             ChatInfo.Source.EndPointFQID = MessageCommunicationManager.EndPointFQID;
             ChatInfo.MessageTime = _MessageTime;
             ChatInfo.Delete = _Delete;

             try
             {
                 //Send the ChatLine Message
                 _messageCommunication.TransmitMessage(new Message(MessageIdChatLine, ChatInfo));
             }
             catch (Exception Ex)
             {
                 // The failure is shown in a dialog and not rethrown, so a caller such as
                 // CProcessRSSFeed cannot tell that the send failed.
                 EnvironmentManager.Instance.ExceptionDialog("Communications.SendMessage", Ex);
             }
        }

        /// <summary>
        /// Sends one full banner. Every argument is copied into a ChatData that is serialised as
        /// the message payload, and MessageTime later serves as the key for deleting it.
        /// </summary>
        public void SendMessage(String _Entry, String _FGColour, String _BGColour, int _TextSize, String _TextStyle, int _BannerHeight, int _BannerWidth, int _speed, int _mobileSpeed, int _RefreshRate, System.Drawing.Image _image, int _imageWidth, int _imageHeight, String _UserName, Boolean _Emergency, int _ScrollRefreshInterval, int _MessageSwitchInterval, int _FeedLoopNumber, int _Cycles, DateTime _MessageTime, bool _Delete)
        {
            //Create a new ChatData object
            ChatData ChatInfo = new ChatData();
            ChatInfo.Entry = _Entry;
            ChatInfo.FGColour = _FGColour;
            ChatInfo.BGColour = _BGColour;
            ChatInfo.TextSize = _TextSize;
            ChatInfo.TextStyle = _TextStyle;
            ChatInfo.BannerHeight = _BannerHeight;
            ChatInfo.BannerWidth = _BannerWidth;
            ChatInfo.speed = _speed;
            ChatInfo.MobileSpeed = _mobileSpeed;
            ChatInfo.RefreshRate = _RefreshRate;
            // The image is saved in its own raw format before base64 encoding, so Base64ToImage
            // can rebuild it with the same format.
            ChatInfo.image = SerialiseAndDeserialise.ImageToBase64(_image, new System.Drawing.Imaging.ImageFormat( _image.RawFormat.Guid));
            ChatInfo.imageHeight = _imageHeight;
            ChatInfo.imageWidth = _imageWidth;
            ChatInfo.Username = _UserName;
            ChatInfo.Emergency = _Emergency;
            ChatInfo.ScrollRefreshInterval = _ScrollRefreshInterval;
            ChatInfo.MessageSwitchInterval = _MessageSwitchInterval;
            ChatInfo.FeedLoopNumber = _FeedLoopNumber;
            ChatInfo.Cycles = _Cycles;
            ChatInfo.MessageTime = _MessageTime;
            ChatInfo.Delete = _Delete;
            // The source carries this user's full name and the endpoint FQID of this process.
            ChatInfo.Source = new EndPointIdentityData();
            ChatInfo.Source.IdentityName = _myName;
            ChatInfo.Source.EndPointFQID = MessageCommunicationManager.EndPointFQID;

            try
            {
                //Send the ChatLine Message
                _messageCommunication.TransmitMessage(new Message(MessageIdChatLine, ChatInfo));
            }
            catch (Exception Ex)
            {
                // As with deletions, failures end here and are not rethrown.
                EnvironmentManager.Instance.ExceptionDialog("Communications.SendMessage", Ex);
            }
        }
        #endregion
	}

    /// <summary>
    /// Used as Messaging Data
    /// </summary>
    /// 
    [Serializable]
    public class ChatData
    {
        /// <summary>
        /// Every field is public, so the payload can be serialised for messaging.
        /// </summary>
        public EndPointIdentityData Source;
        public String Entry;
        public String FGColour;
        public string BGColour;
        public int TextSize;
        public string TextStyle;
        public int BannerHeight;
        public int BannerWidth;
        /// <summary>
        /// speed is the desktop scroll speed; MobileSpeed defaults to it when the feed gives none.
        /// </summary>
        public int speed;
        public int MobileSpeed;
        public int RefreshRate;
        /// <summary>
        /// Holds the base64 image string produced by SerialiseAndDeserialise.ImageToBase64, not raw
        /// bytes.
        /// </summary>
        public string image;
        public int imageHeight;
        public int imageWidth;
        /// <summary>
        /// The address used by ChatLineHandler: blank means every receiver, otherwise only the
        /// matching user.
        /// </summary>
        public string Username;
        public bool Emergency;
        public int ScrollRefreshInterval;
        public int MessageSwitchInterval;
        public int FeedLoopNumber;
        public int Cycles;
        /// <summary>
        /// Not set by either SendMessage overload here.
        /// </summary>
        public int Displayed;
        /// <summary>
        /// Identifies a banner across feed refreshes, so a later message with Delete set and the
        /// same time withdraws it.
        /// </summary>
        public DateTime MessageTime;
        public bool Delete;
    }

    /// <summary>
    /// EventArgs Class
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Wraps one received ChatData for MessageReceived subscribers.
        /// </summary>
        private ChatData _chatdata;

        public ChatData _ChatData
        {
            get { return _chatdata; }
            set { _chatdata = value; }
        }

        /// <summary>
        /// The payload is stored as given; a null ChatData is never passed, since ChatLineHandler
        /// checks for it first.
        /// </summary>
        public MessageEventArgs(ChatData ChatInfo)
        {
            _ChatData = ChatInfo;
        }
    }
}
