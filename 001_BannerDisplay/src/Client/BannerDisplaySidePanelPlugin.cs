/*
 * Adds a side panel to the built-in Live workspace that appears only in the Live state. Each call
 * to GenerateUserControl builds a new live side panel control and passes this plugin to it.
 */
using System;
using System.Collections.Generic;
using VideoOS.Platform;
using VideoOS.Platform.Client;
using BannerDisplay.General;

namespace BannerDisplay.Client
{
    public class BannerDisplaySidePanelPlugin : VideoOS.Platform.Client.SidePanelPlugin
    {
        public override void Init()
        {

        }

        public override void Close()
        {

        }

        public override SidePanelUserControl GenerateUserControl()
        {
            return new BannerDisplaySidePanelUserControlLive(this);
        }

        public override System.Guid Id
        {
            get
            {
                return BannerDisplayDefinition.BannerDisplaySidePanel;
            }
        }

        public override string Name
        {
            get { return "BannerDisplay Side panel"; }
        }


        public override List<SidePanelPlaceDefinition> SidePanelPlaceDefinitions
        {
            get
            {
                // Builds a new list on every read with one placement, the Live workspace in its
                // Live state.
                return new List<SidePanelPlaceDefinition>()
                    {                        
                        new SidePanelPlaceDefinition()
                            {WorkSpaceId = ClientControl.LiveBuildInWorkSpaceId, 
                             WorkSpaceStates = new List<WorkSpaceState>() {WorkSpaceState.Live}
                            }
                    };            
            }
        }
    }
}
