using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using BannerDisplay.Properties;


namespace BannerDisplay.General
{
    /// <summary>
    /// Keeps a writable copy of application-scoped settings in a machine-wide isolated storage XML
    /// file, since application-scoped settings are read-only at run time.
    /// </summary>
    public static class AppSettingManager
    {
        private const string APPSTORAGEFILE = "AppStorageFile1.xml";

        public static void InitAppSettingManager()
        {
            //Make a copy of only the applicationScoped Settings inside a List<T>
            // This will be use only in case we need to reset the App Settings
            var asSettings = new List<SettingCopy>();
            SettingsPropertyCollection properties = Settings.Default.Properties;
            foreach (SettingsProperty setting in properties)
            {
                SettingsAttributeDictionary attributes = setting.Attributes;
                foreach (DictionaryEntry att in attributes)
                {
                    // A setting is copied once per matching attribute, so only the exact
                    // ApplicationScopedSettingAttribute type counts; derived types are skipped.
                    if (att.Value.GetType() ==
                        typeof(ApplicationScopedSettingAttribute))
                    {
                        var asSettingPersist = new SettingCopy();
                        asSettingPersist.PName = setting.Name;
                        asSettingPersist.PType = setting.PropertyType;
                        asSettingPersist.DefaultValue = setting.DefaultValue;
                        asSettings.Add(asSettingPersist);
                    }
                }
            }

            // With no application-scoped settings the storage file is neither created nor updated.
            if (asSettings.Count == 0) { return; } // No setting application settings, no point in carry on.

            // Prepare the Isolated storage and file to hold our Application Settings
            //Check if the XML file exist then check if we need to update with possible new settings
            if (!Exists(APPSTORAGEFILE)) // First ime this plugin gets used, it Creates the file with default Values
            {
                //Create the initial XML inside Isolated storage
                var xdocAppSettings = new XDocument(new XDeclaration("1.0", "UTF-8", "true"),
                                                          new XComment(
                                                              "Writable mirror of Application Setting in Isolated Storage"),
                                                          new XElement("settings")
                                                    );

                //Save XDocument that will hold the settings inside Isolated Storage
                SaveXmlFileInStorage(APPSTORAGEFILE, xdocAppSettings, FileMode.Create);
            }
            
            // Add to XML if we have new user settings and/or fix settings that were programmatically default
            var xdocAppSettingsCurrent = GetXmlFileFromIsolateStorage(APPSTORAGEFILE);
            //Iterate the Application Setting collection
            //and make sure we have the persisted default and/or new application settings
            foreach (SettingCopy asPersist in asSettings)
            {
                // SingleOrDefault throws if the file holds two entries with the same name. The
                // name is placed inside the XPath unescaped, so a name containing an apostrophe
                // breaks the query.
                var e = xdocAppSettingsCurrent.XPathSelectElements("settings/setting[@name='" + asPersist.PName + "']").SingleOrDefault();
                if (e == null)
                {
                    var p = new XElement("setting",
                        new XAttribute("name", asPersist.PName),
                        new XAttribute("type", asPersist.PType.ToString()),
                        new XElement("default", asPersist.DefaultValue),
                        new XElement("actual", asPersist.DefaultValue)
                    );
                    // Assumes the single settings root created above; a missing root would make
                    // this null.
                    var settings = xdocAppSettingsCurrent.XPathSelectElements("settings").SingleOrDefault();
                    settings.Add(p);
                }
                else //Reset default, not actual, in case we change the declared setting in the code
                {
                    // A stored default differing from the declared one resets both default and
                    // actual, discarding the user's value; a matching default leaves actual
                    // untouched.
                    var def = e.XPathSelectElements("default").SingleOrDefault();
                    if (def != null)
                    {
                        if (def.Value != asPersist.DefaultValue.ToString()) //If we changed the declared deafult
                        {
                            //Reset persited default setting to the new declared default
                            def.Value = asPersist.DefaultValue.ToString();
                            //Also Reset persited actual to the new declared default
                            var act = e.XPathSelectElements("actual").Single();
                            act.Value = asPersist.DefaultValue.ToString();
                        }
                    }
                }
            }
            // Save the xml we just updated after adding new user player settings persisted in the XML File
            SaveXmlFileInStorage(APPSTORAGEFILE,xdocAppSettingsCurrent, FileMode.Truncate);
        }

        /// <summary>
        /// Reads the current user-editable value of a named setting as a string.
        /// </summary>
        public static string GetApplicationSettingActual(string name) {
            string xpath = string.Format("settings/setting[@name='{0}']/actual", name);
            return GetApplicationSetting(xpath);
        }

        public static string GetApplicationSettingDefault(string name) {
            //First get the settings in the isolated storage that has the defaults
            string xpath = string.Format("settings/setting[@name='{0}']/default", name);
            return GetApplicationSetting(xpath);
        }

        private static string GetApplicationSetting(string xpath) {
            //First get the settings in the isolated storage that has the defaults
            var xdocBannerSettings = GetXmlFileFromIsolateStorage(APPSTORAGEFILE);
            // A missing file triggers a rebuild from declared settings, then one more read.
            if (xdocBannerSettings == null) {
                //Something went wrong,
                // Will Reset the settings to the ones in the code (SettingCopy)
                InitAppSettingManager();
                //Get the defaults setting agai,
                // exception will be thrown if all this doesnt work
                xdocBannerSettings = GetXmlFileFromIsolateStorage(APPSTORAGEFILE);
            }

            //if all goes well we will get the setting from the isolated storage XML            
            var e = xdocBannerSettings.XPathSelectElements(xpath).Single();
            return e.Value;
        }

        /// <summary>
        /// Overwrites the stored actual value and rewrites the whole file; throws if the file or
        /// setting is missing.
        /// </summary>
        public static void SetApplicattionSettingActual(string appSettingName, string value) {
            // Set the Persisted actual value for application Setting            
            var s = GetXmlFileFromIsolateStorage(APPSTORAGEFILE);
            string xpath = string.Format("settings/setting[@name='{0}']/actual", appSettingName);
            var actSetting = s.XPathSelectElements(xpath).Single();
            actSetting.Value = value;
            SaveXmlFileInStorage(APPSTORAGEFILE, s, FileMode.Truncate);
        }

        public static string ResetApplicationSettingActualToDefault(string appSettingName) {

            var s = GetXmlFileFromIsolateStorage(APPSTORAGEFILE);
            string xpath = string.Format("settings/setting[@name='{0}']/default", appSettingName);
            // Uses the current Settings value, not the recorded DefaultValue, as the new default
            // and actual.
            var appSetting = Settings.Default[appSettingName].ToString();
            var defSetting = s.XPathSelectElements(xpath).Single();
            xpath = string.Format("settings/setting[@name='{0}']/actual", appSettingName);
            var actSetting = s.XPathSelectElements(xpath).Single();
            defSetting.Value = appSetting;
            actSetting.Value = appSetting;
            SaveXmlFileInStorage(APPSTORAGEFILE, s, FileMode.Truncate);
            return actSetting.Value;
        }

        public static bool Exists(string isolatedfilename) {
            // Machine store scoped to the assembly, so all users on the machine share one file.
            using (var storage = IsolatedStorageFile.GetMachineStoreForAssembly()) {
                var files = storage.GetFileNames(isolatedfilename);
                return files.Length != 0;
            }
        }

        private static XDocument GetXmlFileFromIsolateStorage(string filename) {
            if (!Exists(filename)) {
                return null;
            }
            using (var storage = IsolatedStorageFile.GetMachineStoreForAssembly()) {
                // Always opens APPSTORAGEFILE regardless of the filename argument.
                using (var asFileStream = new IsolatedStorageFileStream(APPSTORAGEFILE, FileMode.Open, storage)) {
                    var asStreamReader = new StreamReader(asFileStream);
                    var doc = XDocument.Load(asStreamReader);
                    return doc;
                }
            }
        }

        /// <summary>
        /// Create is used for the first write and Truncate for rewrites of an existing file.
        /// </summary>
        private static void SaveXmlFileInStorage(string filename, XDocument xdoc, FileMode mode) {
            using (var storage = IsolatedStorageFile.GetMachineStoreForAssembly()) {
                using (var asFileStream = new IsolatedStorageFileStream(filename, mode, storage)) {
                    var asStreamWriter = new StreamWriter(asFileStream);
                    xdoc.Save(asStreamWriter); //Persist the XML in Isolated Storage
                }
            }
        }
    }

    //Make A copy of our App settings
    //We use this when initializing the plugin so we can add persist user setting
    public class SettingCopy
    {
        public string PName { get; set; }
        public Type PType { get; set; }
        public object DefaultValue { get; set; }
    }
}
