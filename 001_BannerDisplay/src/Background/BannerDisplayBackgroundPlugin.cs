/*
 * Runs in the service environment and drives a CProcessRSSFeed worker from the plugin's stored
 * configuration. Init creates the worker and subscribes to configuration-changed indications. When
 * one arrives for an item of the BannerDisplay kind, LoadConfiguration reads text and integer
 * properties from the first configured item, copies them onto the worker and starts a background
 * thread that calls the worker's Init. The _started flag lets this succeed at most once per load
 * of the plugin, while an attempt that fails leaves it false so a later indication tries again.
 * Close unregisters the receiver, closes the worker and clears the references.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using BannerDisplay.General;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using VideoOS.Platform.Messaging;

namespace BannerDisplay.Background
{
    public class BannerDisplayBackgroundPlugin : VideoOS.Platform.Background.BackgroundPlugin
    {
        /// <summary>
        /// Handle returned by RegisterReceiver; Close needs it to unregister, and it is cleared
        /// afterwards so a second Close skips the unregister.
        /// </summary>
        object _pluginConfigChangedObject;
        /// <summary>
        /// Set only after the worker thread has been started, so later configuration changes are
        /// ignored rather than starting a second thread.
        /// </summary>
        bool _started;
        bool _stop;
        Thread _thread;

        /// <summary>
        /// Created in Init, filled with settings in LoadConfiguration, run by Run on the worker
        /// thread and set to null in Close, so it must not be touched after Close.
        /// </summary>
        CProcessRSSFeed ProcessMessages;
        #region BackgroundPlugin Overrides

        /// <summary>
        /// Specifies the ID of the plugin.
        /// </summary>
        public override System.Guid Id
        {
            get { return BannerDisplayDefinition.BannerDisplayBackgroundPlugin; }
        }

        /// <summary>
        /// Specifies the plugin name.
        /// </summary>
        public override string Name
        {
            get { return "BannerDisplay BackgroundPlugin"; }
        }
       
        /// <summary>
        /// This method is executed when the plugin is loaded.
        /// </summary>
        public override void Init()
        {
            ProcessMessages = new CProcessRSSFeed();

            // Only configuration-changed indications reach this receiver; LoadConfiguration is not
            // called from Init, so the worker starts only after such an indication arrives.
            _pluginConfigChangedObject = EnvironmentManager.Instance.RegisterReceiver(
                                            new MessageReceiver(ConfigChangedMessageReceiver),
                                            new MessageIdFilter(MessageId.Server.ConfigurationChangedIndication)
                                            );

            EnvironmentManager.Instance.EnableConfigurationChangedService = true;
        }

        /// <summary>
        /// This method is executed when the plugin is closed.
        /// </summary>
        public override void Close()
        {
            // The service is switched off and the receiver removed before ProcessMessages is
            // cleared, so no configuration message reaches LoadConfiguration after the worker is
            // set to null.
            EnvironmentManager.Instance.EnableConfigurationChangedService = false;
            if (_pluginConfigChangedObject != null)
            {
                EnvironmentManager.Instance.UnRegisterReceiver(_pluginConfigChangedObject);
                _pluginConfigChangedObject = null;
            }
            _stop = true;
            ProcessMessages.Close();
            EnvironmentManager.Instance.Log(false, "BannerDisplay background thread", "Now stopping...");
            ProcessMessages = null;
            _thread = null;
        }


        #endregion

        #region BackgroundPlugin Properties

        /// <summary>
        /// Specifies which <see cref="EnvironmentType"/>s are currently supported by this plugin.
        /// </summary>
        public override List<EnvironmentType> TargetEnvironments
        {
            get
            {
                return new List<EnvironmentType>() { EnvironmentType.Service };
            }
        }

        #endregion

        #region Callback methods

        /// <summary>
        /// Handles the when configuration changed message receiver object.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="sender">The sender.</param>
        /// <param name="related">The related.</param>
        /// <returns>null</returns>
        object ConfigChangedMessageReceiver(Message message, FQID sender, FQID related)
        {
            // Messages without a related item, or about items of other kinds, are ignored, and the
            // method always returns null.
            if (message.RelatedFQID != null)
            {
                if (message.RelatedFQID.Kind == BannerDisplayDefinition.BannerDisplayKind)
                {
                    LoadConfiguration();
                }
            }
            return null;
        }

        #endregion


        /// <summary>
        /// Loads the configuration.
        /// </summary>
        void LoadConfiguration()
        {
            // Once the thread is running, new settings are not copied onto the worker.
            if (_started)
                return;

            List<Item> itemConfigurations = Configuration.Instance.GetItemConfigurations(BannerDisplayDefinition.BannerDisplayPluginId, null, BannerDisplayDefinition.BannerDisplayKind);
            Item item = null;

            // Only the first configured item is used; with none, an error is logged and _started
            // stays false, so defining the item later and saving it triggers another attempt.
            if (itemConfigurations.Count > 0)
            {
                item = itemConfigurations[0];
            }
            else
            {
                string exceptionText = "Failed to get configuration for the BannerDisplay, configuration must be defined using the Management Client";
                EnvironmentManager.Instance.Log("BannerDisplayBackgroundPlugin", true, "LoadConfiguration", exceptionText);
                return;
            }

            // Read and get the settings from Admin Properties Panel
            string RSSFeedXMLLocation;
            GetPropertyTextValue(item, BannerDisplayDefinition.ES_BANNER_XML_FILE_LOCATION, out RSSFeedXMLLocation);

            string DefaultImage;
            GetPropertyTextValue(item, BannerDisplayDefinition.ES_BANNER_DEFAULT_IMAGE, out DefaultImage);

            string LocalTempFolder;
            GetPropertyTextValue(item, BannerDisplayDefinition.ES_BANNER_LOCAL_TEMP_FOLDER, out LocalTempFolder);

            int DefaultXMLRefresh;
            // Integer settings fall back to the given default when the key is missing or does not
            // parse, e.g. a stored "abc" gives 4000 here and a warning is logged.
            GetPropertyIntValue(item, BannerDisplayDefinition.ES_BANNER_DEFAULT_XML_REFRESH, out DefaultXMLRefresh,4000);

            int FeedLoop;
            GetPropertyIntValue(item, BannerDisplayDefinition.SC_BANNER_FEED_LOOP_NUMBER, out FeedLoop, 20);

            int ScrollRefreshInterval;
            GetPropertyIntValue(item, BannerDisplayDefinition.SC_BANNER_SCROLL_REFRESH_INTERVAL, out ScrollRefreshInterval, 100);

            int MessageSwitchInterval;
            GetPropertyIntValue(item, BannerDisplayDefinition.SC_BANNER_MESSAGE_SWITCH_INTERVAL, out MessageSwitchInterval, 1000);



            // The XML location and the temp folder are required to start; an empty default image
            // is only logged and is still passed on.
            if (!string.IsNullOrEmpty(RSSFeedXMLLocation) && !string.IsNullOrEmpty(LocalTempFolder))
            {
                ProcessMessages.XmlLocation = RSSFeedXMLLocation;
                ProcessMessages.DefaultImage = DefaultImage;
                ProcessMessages.LocalTempFolder = LocalTempFolder;
                ProcessMessages.XMLRefresh = DefaultXMLRefresh;

                ProcessMessages.FeedLoopNumber = FeedLoop;
                ProcessMessages.ScrollRefreshInterval = ScrollRefreshInterval;
                ProcessMessages.MessageSwitchInterval = MessageSwitchInterval;

                Start();
                _started = true;
            }
        }

        /// <summary>
        /// GetPropertyTextValue from the item properties.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        void GetPropertyTextValue(Item item, string key, out string value)
        {
            // The out value is left as read, possibly null or empty, and callers test it
            // themselves; this method only logs.
            if (item.Properties.TryGetValue(key, out value) == false || string.IsNullOrEmpty(value))
            {
                string reason = string.IsNullOrEmpty(value) ? "No value has been defined" : "No configuration found";

                string msg = string.Format("Failed to get value for property: {0}, reason: {1}", key, reason);
                EnvironmentManager.Instance.Log("BannerDisplayBackgroundPlugin", true, "LoadConfiguration", msg);
            }
        }

        // GetPropertyIntValue from the item properties.
        void GetPropertyIntValue(Item item, string key, out int value, int defaultValue)
        {
            string stringValue;
            int intValue;
            // Example: a stored "250" sets value to 250 and returns with no log, while a missing
            // key or a stored "x1" sets value to defaultValue and logs the reason.
            if (item.Properties.TryGetValue(key, out stringValue))
            {
                if (Int32.TryParse(stringValue, out intValue))
                {
                    value = intValue;
                    return;
                }

                stringValue = "Failed parsing value: " + stringValue;
            }
            else
            {
                stringValue = "No value has been defined";
            }

            value = defaultValue;

            string msg = string.Format("Failed to get value for property: {0}, reason: {1}, using default value: {2}", key, stringValue, defaultValue);
            EnvironmentManager.Instance.Log("BannerDisplayBackgroundPlugin", true, "LoadConfiguration", msg);
        }

        /// <summary>
        /// _stop is reset here and set to true in Close.
        /// </summary>
        void Start()
        {
            _stop = false;
            _thread = new Thread(Run);
            _thread.Name = "BannerDisplay Background Thread";
            // As a background thread it does not keep the process alive when the service shuts
            // down.
            _thread.IsBackground = true;
            _thread.Start();
        }


        /// <summary>
        /// The thread's work is the single call to the worker's Init, and the thread ends when that
        /// call returns.
        /// </summary>
        void Run()
        {
            EnvironmentManager.Instance.Log(false, "BannerDisplay background thread", "Now starting...");
            ProcessMessages.Init();
        }
    }
}
