/*
 * Keeps the Live side panel's banner-visibility choice across sessions. Init reads the saved
 * ShowBanner text into a flag, and GenerateUserControl hands this object to the panel control,
 * which reads and updates that flag. Close writes the flag back only when a control was generated.
 * The panel is offered only in the built-in Live workspace in its Normal state.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform.Client;

namespace BannerDisplay.Client
{
    public class BannerDisplaySidePanelPluginLive : SidePanelPlugin
    {
        internal BannerDisplaySidePanelUserControlLive
            _bannerDisplaySidePanelUserControlLive;

        /// <summary>
        /// Defaults to shown when no saved value exists.
        /// </summary>
        private bool _showBanner = true;
        public bool ShowBanner { get { return _showBanner; } 
                                set { _showBanner = value; } }


      public override void Init()
        {
            if (LoadProperties(true))
            {
                 var v = GetProperty("ShowBanner");
                 if (!string.IsNullOrEmpty(v))
                 {
                     // TryParse writes false on text it cannot parse, so a saved value like "yes"
                     // hides the banner.
                     bool.TryParse(v,out _showBanner);
                 }                 
            }
        }

        public override void Close()
        {
            if (_bannerDisplaySidePanelUserControlLive != null)
            {
                // Without a generated control the saved value is left untouched, though
                // SaveProperties still runs.
                SetProperty("ShowBanner", _showBanner.ToString());   
            }
            SaveProperties(true);
        }

        public override SidePanelUserControl GenerateUserControl()
        {
            _bannerDisplaySidePanelUserControlLive = new BannerDisplaySidePanelUserControlLive(this);
            return _bannerDisplaySidePanelUserControlLive;
        }

        public override Guid Id
        {
            get { return BannerDisplayDefinition.BannerDisplaySidePanel; }
        }

        public override string Name
        {
            get { return "BannerDisplay Side panel"; }
        }

        public override List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions
        {
            get
            {
                var places = new List<SidePanelPlaceDefinition>();
                places.Add(new SidePanelPlaceDefinition()
                          {
                              WorkSpaceId = VideoOS.Platform.ClientControl.LiveBuildInWorkSpaceId,
                              WorkSpaceStates =
                                  new List<VideoOS.Platform.WorkSpaceState>()
                                      {VideoOS.Platform.WorkSpaceState.Normal}
                          });
                return places;
            }
        }
    }
}
