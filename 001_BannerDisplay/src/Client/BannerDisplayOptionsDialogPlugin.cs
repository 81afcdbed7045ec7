using System;
using VideoOS.Platform.Client;
using BannerDisplay.General;

namespace BannerDisplay.Client
{
    /// <summary>
    /// Options dialog entry in the client; it shows its user control and keeps no state of its own.
    /// </summary>
    public class BannerDisplayOptionsDialogPlugin : VideoOS.Platform.Client.OptionsDialogPlugin
    {
        public override void Init()
        {

        }

        public override void Close()
        {

        }

        public override OptionsDialogUserControl GenerateUserControl()
        {
            return new BannerDisplayOptionsDialogUserControl();
        }

        public override System.Guid Id
        {
            get
            {
                return BannerDisplayDefinition.BannerDisplayOptionsDialog;
            }
        }

        public override string Name
        {
            get { return "BannerDisplay Options"; }
        }


        /// <summary>
        /// Is invoked when the users press the OK button in the dialog.
        /// To save changes, this method should return <value>true</value>, otherwise <value>false</value>.
        /// </summary>
        /// <returns>
        /// <value>True</value>, if and only if all user changes are okay.
        /// </returns>
        public override bool SaveChanges()
        {
            // Commit modifications made to the Properties.
            base.SaveProperties(true);

            // Return true to indicate that the Options dialog should close.
            return true;
        }

        public override string GetLastSaveError()
        {
            // SaveChanges always returns true, so no save error is ever reported and an empty
            // string is enough.
            return "";
        }
    }
}
