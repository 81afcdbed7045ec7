// Stand-in for the platform API's core types and for what its client, event server and management
// server do for a plug-in; everything lives in this process.
using System;
using System.Collections.Generic;
using System.Drawing;
using VideoOS.Platform.Background;
using VideoOS.Platform.Client;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    /// <summary>
    /// The platform's EnvironmentType also has other values, such as SmartClient. This stub has
    /// only Service.
    /// </summary>
    public enum EnvironmentType
    {
        Service
    }

    public enum FolderType
    {
        No,
        UserDefined
    }

    public enum WorkSpaceState
    {
        Normal,
        Live
    }

    public static class Kind
    {
        public static readonly Guid View = new Guid("1B58B8A6-7CF4-4E4C-8CB3-2B3F6A0C8E01");
    }

    public class ServerId
    {
        public ServerId(string serverType)
        {
            ServerType = serverType;
        }

        public string ServerType { get; private set; }
    }

    public class FQID
    {
        public ServerId ServerId { get; set; }
        public Guid ObjectId { get; set; }
        public Guid Kind { get; set; }
        public FolderType FolderType { get; set; }
    }

    public class Item
    {
        private readonly List<Item> _children = new List<Item>();

        public Item(FQID fqid, string name)
        {
            FQID = fqid;
            Name = name;
            Properties = new Dictionary<string, string>();
        }

        public string Name { get; set; }

        public FQID FQID { get; private set; }

        public Dictionary<string, string> Properties { get; private set; }

        public List<Item> GetChildren()
        {
            return new List<Item>(_children);
        }

        protected internal void Add(Item child)
        {
            _children.Add(child);
        }
    }

    /// <summary>
    /// An item of the client's view tree.
    /// </summary>
    public class ConfigItem : Item
    {
        public ConfigItem(FQID fqid, string name) : base(fqid, name)
        {
        }

        /// <summary>
        /// Adds a folder, or a view where the kind is a view and the folder type is No.
        /// </summary>
        public ConfigItem AddChild(string name, Guid kind, FolderType folderType)
        {
            var fqid = new FQID {ServerId = FQID.ServerId, ObjectId = Guid.NewGuid(), Kind = kind, FolderType = folderType};
            ConfigItem child = kind == Platform.Kind.View && folderType == FolderType.No ? new ViewAndLayoutItem(fqid, name) : new ConfigItem(fqid, name);
            Add(child);
            return child;
        }

        /// <summary>
        /// The tree is kept in memory, so a change is in place at once.
        /// </summary>
        public void PropertiesModified()
        {
        }
    }

    public class ViewAndLayoutItem : ConfigItem
    {
        private readonly List<string> _viewItems = new List<string>();

        public ViewAndLayoutItem(FQID fqid, string name) : base(fqid, name)
        {
        }

        /// <summary>
        /// The panes, in a 1000 by 1000 space.
        /// </summary>
        public Rectangle[] Layout { get; set; }

        public Image Icon { get; set; }

        public void InsertViewItem(int index, string configuration)
        {
            _viewItems.Insert(index, configuration);
        }

        public string ViewItemConfigurationString(int index)
        {
            return _viewItems[index];
        }

        /// <summary>
        /// The tree is kept in memory, so a view is in place at once.
        /// </summary>
        public void Save()
        {
        }
    }

    public class EnvironmentManager
    {
        private readonly MessageRouter _router = new MessageRouter();

        public static EnvironmentManager Instance { get; } = new EnvironmentManager();

        public FQID MasterSite { get; } = new FQID {ServerId = new ServerId("Master"), ObjectId = Guid.NewGuid()};

        public bool EnableConfigurationChangedService { get; set; }

        /// <summary>
        /// Writes to the console with a timestamp; the platform writes to its own log instead.
        /// </summary>
        public void Log(bool error, string source, string message)
        {
            Console.WriteLine("{0:HH:mm:ss.fff} {1}{2}: {3}", DateTime.Now, error ? "ERROR " : "", source, message);
        }

        public void Log(bool error, string source, string message, Exception exception)
        {
            Log(error, source, exception == null ? message : message + " " + exception);
        }

        public void Log(string module, bool error, string method, string message)
        {
            Log(error, module + "." + method, message);
        }

        /// <summary>
        /// The client would show a dialog; here the exception is logged.
        /// </summary>
        public void ExceptionDialog(string source, Exception exception)
        {
            Log(true, source, exception.ToString());
        }

        public object RegisterReceiver(MessageReceiver receiver, MessageIdFilter filter)
        {
            return _router.Register(receiver, filter.MessageId);
        }

        public void UnRegisterReceiver(object registration)
        {
            _router.Unregister(registration);
        }

        public void PostMessage(Message message, FQID destination)
        {
            _router.Deliver(message, destination, null, false);
        }

        public void SendMessage(Message message)
        {
            SendMessage(message, null, null);
        }

        public void SendMessage(Message message, FQID destination, FQID source)
        {
            _router.Deliver(message, destination, source, true);
        }
    }

    /// <summary>
    /// The management server's store of plug-in configuration items, kept in memory.
    /// </summary>
    public class Configuration
    {
        private readonly List<KeyValuePair<Guid, Item>> _items = new List<KeyValuePair<Guid, Item>>();

        public static Configuration Instance { get; } = new Configuration();

        /// <summary>
        /// The parent argument is ignored here, so every item of the plug-in and kind is returned.
        /// The platform returns only the items under parent.
        /// </summary>
        public List<Item> GetItemConfigurations(Guid pluginId, Item parent, Guid kind)
        {
            lock (_items)
            {
                return _items.FindAll(p => p.Key == pluginId && p.Value.FQID.Kind == kind).ConvertAll(p => p.Value);
            }
        }

        /// <summary>
        /// Stores the item, or replaces the stored one with its ObjectId, and indicates the change.
        /// </summary>
        public void SaveItemConfiguration(Guid pluginId, Item item)
        {
            lock (_items)
            {
                _items.RemoveAll(p => p.Value.FQID.ObjectId == item.FQID.ObjectId);
                _items.Add(new KeyValuePair<Guid, Item>(pluginId, item));
            }
            if (EnvironmentManager.Instance.EnableConfigurationChangedService)
            {
                EnvironmentManager.Instance.PostMessage(new Message(MessageId.Server.ConfigurationChangedIndication) {RelatedFQID = item.FQID}, null);
            }
        }
    }

    /// <summary>
    /// The client's view tree and its main window. The window follows SetViewInWindow commands.
    /// </summary>
    public class ClientControl
    {
        public static readonly Guid LiveBuildInWorkSpaceId = new Guid("5D4A6B1E-3C2F-4B8A-9E7D-1F0A2B3C4D5E");

        private readonly List<Item> _viewGroups = new List<Item>();

        public static ClientControl Instance { get; } = new ClientControl();

        private ClientControl()
        {
            EnvironmentManager.Instance.RegisterReceiver(MultiWindowCommandHandler, new MessageIdFilter(MessageId.SmartClient.MultiWindowCommand));
        }

        public WindowInformation MainWindow { get; } = new WindowInformation();

        public List<Item> GetViewGroupItems()
        {
            return new List<Item>(_viewGroups);
        }

        public Item CreateTemporaryGroupItem(string name)
        {
            var group = new ConfigItem(new FQID {ServerId = EnvironmentManager.Instance.MasterSite.ServerId, ObjectId = Guid.NewGuid(), Kind = Kind.View, FolderType = FolderType.UserDefined}, name);
            _viewGroups.Add(group);
            return group;
        }

        private object MultiWindowCommandHandler(Message message, FQID destination, FQID source)
        {
            var data = (MultiWindowCommandData) message.Data;
            if (data.MultiWindowCommand == "SetViewInWindow" && data.Window == null)
            {
                MainWindow.ViewAndLayoutItem = GetView(data.View) ?? MainWindow.ViewAndLayoutItem;
            }
            return null;
        }

        public ViewAndLayoutItem GetView(FQID view)
        {
            return FindView(_viewGroups, view.ObjectId);
        }

        private static ViewAndLayoutItem FindView(List<Item> items, Guid objectId)
        {
            foreach (Item item in items)
            {
                ViewAndLayoutItem found = item.FQID.ObjectId == objectId ? item as ViewAndLayoutItem : FindView(item.GetChildren(), objectId);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// A plug-in as the platform loads it: the parts that its Init lists.
    /// </summary>
    public abstract class PluginDefinition
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract void Init();

        public abstract void Close();

        public virtual List<BackgroundPlugin> BackgroundPlugins => new List<BackgroundPlugin>();

        public virtual List<ViewItemPlugin> ViewItemPlugins => new List<ViewItemPlugin>();

        public virtual List<SidePanelPlugin> SidePanelPlugins => new List<SidePanelPlugin>();

        public virtual List<OptionsDialogPlugin> OptionsDialogPlugins => new List<OptionsDialogPlugin>();
    }
}
