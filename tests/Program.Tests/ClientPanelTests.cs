/*
 * Drives the banner plug-in's client-side UI on a UI thread: the side panel's single check box,
 * the options page with its two timing inputs and reset button, and the app-settings store behind
 * them. The constructor gives each test a fresh properties folder and an initialised definition,
 * and Dispose closes that definition. WithSidePanel sets the plug-in's permissions before it
 * builds a panel, so each case sees only the rights it passes. A choice stored by one panel is
 * seen by later panels in the same test, because they share the folder.
 */
using System;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using BannerDisplay;
using BannerDisplay.Client;
using BannerDisplay.General;
using VideoOS.Platform.Client;
using VideoOS.Platform.Util;
using Xunit;
using static Program.Tests.BannerHelpers;

namespace Program.Tests
{
    public class ClientPanelTests : IDisposable
    {
        private readonly BannerDisplayDefinition _definition = new BannerDisplayDefinition();

        public ClientPanelTests()
        {
            UseUiThread();
            // A new folder per test keeps choices stored by one test out of the next; it is
            // assigned before Init runs.
            PropertyStorePlugin.PropertiesFolder = NewFolder();
            _definition.Init();
        }

        public void Dispose()
        {
            _definition.Close();
        }

        /// <summary>
        /// Starts the side panel as a newly started client does and hands its check box to the
        /// action; the panel is closed when the action has run.
        /// </summary>
        private static void WithSidePanel(Action<CheckBox> action, params string[] rights)
        {
            // The rights are set before the plug-in is created, so the panel built below is made
            // under exactly these rights.
            SecurityAccess.SetPermissions(BannerDisplayDefinition.BannerDisplayPluginId, rights);
            var plugin = new BannerDisplaySidePanelPluginLive();
            plugin.Init();
            SidePanelUserControl panel = plugin.GenerateUserControl();
            panel.Init();
            // Single fails the test if the panel holds no check box or more than one.
            action(AllControls(panel).OfType<CheckBox>().Single());
            panel.Close();
            plugin.Close();
        }

        [Fact]
        public void SidePanelBoxFollowsTheRightsAndTheStoredChoice()
        {
            // With read and write rights the box is enabled and starts checked. Unchecking it
            // turns the shared display flag off, and Pump waits because that change may come
            // through the message loop.
            WithSidePanel(box =>
            {
                Assert.True(box.Enabled && box.Checked);
                box.Checked = false;
                Assert.True(Pump(() => !CDisplay.Display));
            }, "GENERIC_READ", "GENERIC_WRITE");
            // A second panel in the same folder shows the unchecked choice stored by the first.
            WithSidePanel(box => Assert.True(box.Enabled && !box.Checked), "GENERIC_READ", "GENERIC_WRITE");
            // Read without write shows the stored state but locks the box; write without read
            // leaves the box disabled and unchecked.
            WithSidePanel(box => Assert.True(!box.Enabled && box.Checked), "GENERIC_READ");
            WithSidePanel(box => Assert.True(!box.Enabled && !box.Checked), "GENERIC_WRITE");
        }

        [Fact]
        public void SidePanelCorrectsTheBannerStateThatTheDefinitionAnswers()
        {
            // The flag is forced off first, so the panel has something to correct. A panel opened
            // with read rights alone turns it back on.
            CDisplay.Display = false;
            WithSidePanel(box => Assert.True(Pump(() => CDisplay.Display)), "GENERIC_READ");
        }

        [Fact]
        public void OptionsPageShowsChangesAndResetsBothTimings()
        {
            OptionsDialogPlugin plugin = _definition.OptionsDialogPlugins.Single();
            OptionsDialogUserControl page = plugin.GenerateUserControl();
            // The value is stored before Init so the page must load it. Going by control order,
            // inputs[1] is the message-switch interval and inputs[0] the scroll refresh interval.
            AppSettingManager.SetApplicattionSettingActual("MessageSwitchInterval", "700");
            page.Init();
            NumericUpDown[] inputs = AllControls(page).OfType<NumericUpDown>().ToArray();
            Assert.Equal(700, inputs[1].Value);
            // This only checks that some label ends in ": 0", not which one.
            Assert.Contains(AllControls(page).OfType<Label>(), l => l.Text.EndsWith(": 0"));

            // Changing the input writes the setting at once, before SaveChanges is called.
            inputs[0].Value = 150;
            Assert.Equal("150", AppSettingManager.GetApplicationSettingActual("ScrollRefreshInterval"));
            Assert.True(plugin.SaveChanges());

            // The page's only button resets both timings to their default of "0", and the input
            // shows 0 as well.
            AllControls(page).OfType<Button>().Single().PerformClick();
            Assert.Equal("0", AppSettingManager.GetApplicationSettingActual("ScrollRefreshInterval"));
            Assert.Equal("0", AppSettingManager.GetApplicationSettingActual("MessageSwitchInterval"));
            Assert.Equal(0, inputs[0].Value);
        }

        [Fact]
        public void AppSettingsKeepTheActualValueUntilResetOrUntilTheDeclaredDefaultChanges()
        {
            // The actual value "40" survives re-initialisation while the declared default stays
            // "0", and a reset returns that default.
            Assert.Equal("0", AppSettingManager.GetApplicationSettingDefault("ScrollRefreshInterval"));
            AppSettingManager.SetApplicattionSettingActual("ScrollRefreshInterval", "40");
            AppSettingManager.InitAppSettingManager();
            Assert.Equal("40", AppSettingManager.GetApplicationSettingActual("ScrollRefreshInterval"));
            Assert.Equal("0", AppSettingManager.ResetApplicationSettingActualToDefault("ScrollRefreshInterval"));

            AppSettingManager.SetApplicattionSettingActual("ScrollRefreshInterval", "40");
            // The generated settings class is reached by reflection so that a declared default can
            // be changed in place.
            var settings = (ApplicationSettingsBase) typeof(AppSettingManager).Assembly.GetType("BannerDisplay.Properties.Settings").GetProperty("Default").GetValue(null);
            settings.Properties["ScrollRefreshInterval"].DefaultValue = "5";
            try
            {
                // After re-initialising with a new declared default of "5", the stored actual
                // value "40" is replaced by it.
                AppSettingManager.InitAppSettingManager();
                Assert.Equal("5", AppSettingManager.GetApplicationSettingDefault("ScrollRefreshInterval"));
                Assert.Equal("5", AppSettingManager.GetApplicationSettingActual("ScrollRefreshInterval"));
            }
            finally
            {
                // The finally block restores "0" and re-initialises, so later tests see the
                // original default.
                settings.Properties["ScrollRefreshInterval"].DefaultValue = "0";
                AppSettingManager.InitAppSettingManager();
            }
        }
    }
}
