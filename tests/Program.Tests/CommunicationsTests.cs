/*
 * Checks that Communications keeps a list of connected clients built from endpoint notifications.
 * The logged-in user appears first, a new-endpoint message adds another client, and a
 * table-changed message rebuilds the list. Each entry is the user name without its domain, then
 * the server id in parentheses, then a trailing space.
 */
using System.Threading;
using BannerDisplay.General;
using VideoOS.Platform;
using VideoOS.Platform.Login;
using VideoOS.Platform.Messaging;
using Xunit;
using static Program.Tests.BannerHelpers;

namespace Program.Tests
{
    public class CommunicationsTests
    {
        [Fact]
        public void OnlineUsersAreListedAndRefreshedWhenEndpointsComeAndGo()
        {
            // The context is cleared so that no context left on this thread by an earlier test
            // decides where callbacks run.
            SynchronizationContext.SetSynchronizationContext(null);
            LoginSettingsCache.Login(@"DOMAIN\operator");
            var communications = new Communications();
            Assert.True(Pump(() => communications.ConnectedClientList.Contains("operator (SmartClient) ")));

            MessageCommunication server = MessageCommunicationManager.Get(EnvironmentManager.Instance.MasterSite.ServerId);
            server.TransmitMessage(new Message(MessageCommunication.NewEndPointIndication, new EndPointIdentityData {IdentityName = @"DOMAIN\guard", EndPointFQID = new FQID {ServerId = new ServerId("Mobile")}}));
            Assert.True(Pump(() => communications.ConnectedClientList.Contains("guard (Mobile) ")));

            server.TransmitMessage(new Message(MessageCommunication.EndPointTableChangedIndication));
            // The count drops to one, so the table-changed indication replaces the list rather
            // than adding to it, and the guard entry is gone.
            Assert.True(Pump(() => communications.ConnectedClientList.Count == 1));
            communications.Close();
        }
    }
}
