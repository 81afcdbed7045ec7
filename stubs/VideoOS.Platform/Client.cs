// Stand-in for the platform API's client plug-in types: view items, side panels and options pages,
// with a property store that keeps each plug-in's properties in a file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace VideoOS.Platform.Client
{
    public abstract class ViewItemPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract Image Icon { get; }

        public abstract void Init();

        public abstract void Close();

        public abstract ViewItemManager GenerateViewItemManager();
    }

    public abstract class ViewItemManager
    {
        /// <summary>
        /// Raised by the client when the view item's properties change; nothing changes them here.
        /// </summary>
        public event EventHandler PropertyChangedEvent;

        public abstract ViewItemUserControl GenerateViewItemUserControl();
    }

    /// <summary>
    /// The client window that a view item is shown in.
    /// </summary>
    public class WindowInformation
    {
        public ViewAndLayoutItem ViewAndLayoutItem { get; set; }
    }

    public class ViewItemUserControl : UserControl
    {
        protected bool _selected;

        public event EventHandler ClickEvent;

        public event EventHandler DoubleClickEvent;

        public WindowInformation WindowInformation { get; set; }

        public virtual bool Selectable => true;

        public virtual bool Maximizable => true;

        public virtual bool Selected
        {
            get { return _selected; }
            set { _selected = value; }
        }

        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }

        public virtual void Print()
        {
        }

        /// <summary>
        /// The client would print; there is no printer here, so it is logged.
        /// </summary>
        protected void Print(string name, string information)
        {
            EnvironmentManager.Instance.Log(false, "Print", name + ": " + information);
        }

        protected void FireClickEvent()
        {
            ClickEvent?.Invoke(this, EventArgs.Empty);
        }

        protected void FireDoubleClickEvent()
        {
            DoubleClickEvent?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// The properties of a client plug-in, kept in one XML file a plug-in under PropertiesFolder.
    /// </summary>
    public abstract class PropertyStorePlugin
    {
        private Dictionary<string, string> _properties = new Dictionary<string, string>();

        public static string PropertiesFolder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VideoOS.Platform.StandIn");

        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract void Init();

        public abstract void Close();

        private string PropertiesFile => Path.Combine(PropertiesFolder, Id + ".xml");

        /// <summary>
        /// Reads the stored properties; a plug-in without a file has none.
        /// </summary>
        public bool LoadProperties(bool global)
        {
            _properties = File.Exists(PropertiesFile)
                ? XDocument.Load(PropertiesFile).Root.Elements("property").ToDictionary(e => (string) e.Attribute("name"), e => (string) e.Attribute("value"))
                : new Dictionary<string, string>();
            return true;
        }

        public string GetProperty(string name)
        {
            string value;
            _properties.TryGetValue(name, out value);
            return value;
        }

        public void SetProperty(string name, string value)
        {
            _properties[name] = value;
        }

        public void SaveProperties(bool global)
        {
            Directory.CreateDirectory(PropertiesFolder);
            new XElement("properties", _properties.Select(p => new XElement("property", new XAttribute("name", p.Key), new XAttribute("value", p.Value)))).Save(PropertiesFile);
        }
    }

    public class SidePanelPlaceDefinition
    {
        public Guid WorkSpaceId { get; set; }

        public List<WorkSpaceState> WorkSpaceStates { get; set; }
    }

    public abstract class SidePanelPlugin : PropertyStorePlugin
    {
        public abstract SidePanelUserControl GenerateUserControl();

        public abstract List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions { get; }
    }

    public class SidePanelUserControl : UserControl
    {
        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }

    public abstract class OptionsDialogPlugin : PropertyStorePlugin
    {
        public abstract OptionsDialogUserControl GenerateUserControl();

        /// <summary>
        /// Called when the user presses OK; true closes the dialog.
        /// </summary>
        public abstract bool SaveChanges();

        public abstract string GetLastSaveError();
    }

    public class OptionsDialogUserControl : UserControl
    {
        public virtual void Init()
        {
        }

        public virtual void Close()
        {
        }
    }
}
