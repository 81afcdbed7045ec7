// Stand-in for the platform API's messaging types and for the message server that relays messages
// between endpoints; here every endpoint is in this one process.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace VideoOS.Platform.Messaging
{
    public delegate object MessageReceiver(Message message, FQID destination, FQID sender);

    public class Message
    {
        public Message(string messageId) : this(messageId, null)
        {
        }

        public Message(string messageId, object data)
        {
            MessageId = messageId;
            Data = data;
        }

        public string MessageId { get; private set; }

        public object Data { get; set; }

        public FQID RelatedFQID { get; set; }
    }

    public class MessageIdFilter
    {
        public MessageIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; private set; }
    }

    public class CommunicationIdFilter
    {
        public CommunicationIdFilter(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; private set; }
    }

    public static class MessageId
    {
        public static class Server
        {
            public const string ConfigurationChangedIndication = "Server.ConfigurationChangedIndication";
        }

        public static class SmartClient
        {
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
            public const string MultiWindowCommand = "SmartClient.MultiWindowCommand";
        }
    }

    public class MultiWindowCommandData
    {
        public string MultiWindowCommand { get; set; }
        public FQID Screen { get; set; }
        public FQID Window { get; set; }
        public FQID View { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    [Serializable]
    public class EndPointIdentityData
    {
        public string IdentityName { get; set; }
        public FQID EndPointFQID { get; set; }
    }

    /// <summary>
    /// Receivers registered per message id. A receiver registered on a thread with a
    /// SynchronizationContext gets posted messages through it, any other on pool threads, one
    /// message after another in the order posted.
    /// </summary>
    internal class MessageRouter
    {
        private class Registration
        {
            public MessageReceiver Receiver;
            public string MessageId;
            public SynchronizationContext Context;
            public Task Last = Task.FromResult(0);
        }

        private readonly List<Registration> _registrations = new List<Registration>();

        public object Register(MessageReceiver receiver, string messageId)
        {
            var registration = new Registration {Receiver = receiver, MessageId = messageId, Context = SynchronizationContext.Current};
            lock (_registrations)
            {
                _registrations.Add(registration);
            }
            return registration;
        }

        public void Unregister(object registration)
        {
            lock (_registrations)
            {
                _registrations.Remove(registration as Registration);
            }
        }

        /// <summary>
        /// Delivers the message to each receiver for its id: on the caller's thread when sent,
        /// else as described above.
        /// </summary>
        public void Deliver(Message message, FQID destination, FQID sender, bool send)
        {
            List<Registration> receivers;
            lock (_registrations)
            {
                receivers = _registrations.FindAll(r => r.MessageId == message.MessageId);
            }
            foreach (Registration r in receivers)
            {
                MessageReceiver receiver = r.Receiver;
                Action call = () => Invoke(receiver, message, destination, sender);
                if (send)
                {
                    call();
                }
                else if (r.Context != null)
                {
                    r.Context.Post(state => call(), null);
                }
                else
                {
                    lock (r)
                    {
                        r.Last = r.Last.ContinueWith(previous => call());
                    }
                }
            }
        }

        private static void Invoke(MessageReceiver receiver, Message message, FQID destination, FQID sender)
        {
            try
            {
                receiver(message, destination, sender);
            }
            catch (Exception ex)
            {
                EnvironmentManager.Instance.ExceptionDialog(message.MessageId, ex);
            }
        }
    }

    /// <summary>
    /// This endpoint's connection to the message server.
    /// </summary>
    public class MessageCommunication
    {
        public const string WhoAreOnlineRequest = "MessageCommunication.WhoAreOnlineRequest";
        public const string WhoAreOnlineResponse = "MessageCommunication.WhoAreOnlineResponse";
        public const string NewEndPointIndication = "MessageCommunication.NewEndPointIndication";
        public const string EndPointTableChangedIndication = "MessageCommunication.EndPointTableChangedIndication";

        private readonly MessageRouter _router = new MessageRouter();

        public bool IsConnected { get; internal set; }

        /// <summary>
        /// A handler added while the connection is up is told so once, after the server's answer
        /// (100 ms here), through the same route as a posted message. The connection never drops
        /// here, so nothing else raises it.
        /// </summary>
        public event EventHandler ConnectionStateChangedEvent
        {
            add
            {
                if (IsConnected)
                {
                    SynchronizationContext context = SynchronizationContext.Current ?? new SynchronizationContext();
                    Task.Delay(100).ContinueWith(delay => context.Post(state => value(this, EventArgs.Empty), null));
                }
            }
            remove
            {
            }
        }

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter)
        {
            return _router.Register(receiver, filter.MessageId);
        }

        public void UnRegisterCommunicationFilter(object registration)
        {
            _router.Unregister(registration);
        }

        /// <summary>
        /// Relays the message to every filter registered for its id. The server answers a
        /// WhoAreOnlineRequest with the endpoints that are connected: this one.
        /// </summary>
        public void TransmitMessage(Message message)
        {
            _router.Deliver(message, null, MessageCommunicationManager.EndPointFQID, false);
            if (message.MessageId == WhoAreOnlineRequest)
            {
                var online = new Collection<EndPointIdentityData>
                {
                    new EndPointIdentityData
                    {
                        IdentityName = Login.LoginSettingsCache.GetLoginSettings(EnvironmentManager.Instance.MasterSite).UserName,
                        EndPointFQID = MessageCommunicationManager.EndPointFQID
                    }
                };
                _router.Deliver(new Message(WhoAreOnlineResponse, online), MessageCommunicationManager.EndPointFQID, null, false);
            }
        }
    }

    public static class MessageCommunicationManager
    {
        private static MessageCommunication _connection;

        public static FQID EndPointFQID { get; } = new FQID {ServerId = new ServerId("SmartClient"), ObjectId = Guid.NewGuid()};

        /// <summary>
        /// Opens the connection to the site's message server, once; there is one site.
        /// </summary>
        public static void Start(ServerId serverId)
        {
            lock (EndPointFQID)
            {
                if (_connection == null)
                {
                    _connection = new MessageCommunication {IsConnected = true};
                }
            }
        }

        public static MessageCommunication Get(ServerId serverId)
        {
            return _connection;
        }
    }
}
