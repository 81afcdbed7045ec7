/*
 * Shows and edits the two banner timings that AppSettingManager keeps as ScrollRefreshInterval and
 * MessageSwitchInterval. Init loads each current value into its box and the default into a label.
 * Each change in a box is written back at once, and Reset restores both defaults and reloads the
 * page.
 */
using System;
using System.Windows.Forms;
using BannerDisplay.General;
using VideoOS.Platform.Client;

namespace BannerDisplay.Client
{
    /// <summary>
    /// Options page of the client's two banner timings that AppSettingManager keeps; a changed
    /// value is stored at once.
    /// </summary>
    public partial class BannerDisplayOptionsDialogUserControl : OptionsDialogUserControl
    {
        public BannerDisplayOptionsDialogUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Showing a value stores it again, unchanged.
        /// </summary>
        public override void Init()
        {
            ShowSetting("ScrollRefreshInterval", numScrollRefreshInterval, lblScrollRefreshIntervalDefault);
            ShowSetting("MessageSwitchInterval", numMessageSwitchInterval, lblMessageSwitchIntervalDefault);
        }

        private static void ShowSetting(string name, NumericUpDown input, Label defaultLabel)
        {
            // Convert.ToInt32 throws on a stored value that is not a whole number. The box throws
            // on a value outside its range, which runs from 0 to the Maximum of 600000 set in the
            // designer.
            input.Value = Convert.ToInt32(AppSettingManager.GetApplicationSettingActual(name));
            defaultLabel.Text = "الافتراضي: " + AppSettingManager.GetApplicationSettingDefault(name);
        }

        private void numInterval_ValueChanged(object sender, EventArgs e)
        {
            // Any sender other than the scroll box is taken as the message switch box. This holds
            // because the designer wires only these two boxes to this handler.
            string name = sender == numScrollRefreshInterval ? "ScrollRefreshInterval" : "MessageSwitchInterval";
            // Stored as text: decimal.ToString of a value with no fraction gives, for example,
            // "1500".
            AppSettingManager.SetApplicattionSettingActual(name, ((NumericUpDown) sender).Value.ToString());
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            AppSettingManager.ResetApplicationSettingActualToDefault("ScrollRefreshInterval");
            AppSettingManager.ResetApplicationSettingActualToDefault("MessageSwitchInterval");
            // Loading the defaults into the boxes raises ValueChanged, which stores them once
            // more. A box whose value is already the default raises nothing.
            Init();
        }
    }
}
