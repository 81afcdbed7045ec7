/*
 * Runs the background plug-in end to end against a feed file in a temporary folder. Storing
 * configuration is what starts polling, and each item the plug-in sends is caught by a separate
 * Communications listener and placed in a blocking queue. Start stores the configuration with a
 * 200 ms refresh, and Next waits up to ten seconds for the next item. Other tests cover settings
 * that fall back to defaults, a missing feed location, rereading with CConvertXML, and missing or
 * broken feeds.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using BannerDisplay;
using BannerDisplay.Background;
using BannerDisplay.General;
using VideoOS.Platform.Login;
using Xunit;
using static Program.Tests.BannerHelpers;

namespace Program.Tests
{
    public class FeedTests : IDisposable
    {
        private readonly string _folder = NewFolder();
        private readonly string _feed;
        /// <summary>
        /// The listener's event thread fills this queue and Next drains it, so the test thread can
        /// wait on items.
        /// </summary>
        private readonly BlockingCollection<ChatData> _received = new BlockingCollection<ChatData>();
        private readonly Communications _listener;
        private readonly BannerDisplayBackgroundPlugin _plugin = new BannerDisplayBackgroundPlugin();

        public FeedTests()
        {
            SynchronizationContext.SetSynchronizationContext(null);
            LoginSettingsCache.Login(@"DOMAIN\operator");
            _feed = Path.Combine(_folder, "feed.xml");
            _listener = new Communications();
            // The handler is attached before the plug-in starts, so no early item is missed.
            _listener.MessageReceived += (sender, e) => _received.Add(e._ChatData);
            _plugin.Init();
        }

        public void Dispose()
        {
            _plugin.Close();
            _listener.Close();
        }

        /// <summary>
        /// Storing these values starts polling. The loop number and interval are passed as text so
        /// a test can store values that do not parse.
        /// </summary>
        private void Start(string feedLoopNumber, string messageSwitchInterval = "300")
        {
            StoreConfiguration(
                BannerDisplayDefinition.ES_BANNER_XML_FILE_LOCATION, _feed,
                BannerDisplayDefinition.ES_BANNER_LOCAL_TEMP_FOLDER, _folder,
                BannerDisplayDefinition.ES_BANNER_DEFAULT_IMAGE, WriteImage(_folder),
                BannerDisplayDefinition.ES_BANNER_DEFAULT_XML_REFRESH, "200",
                BannerDisplayDefinition.SC_BANNER_FEED_LOOP_NUMBER, feedLoopNumber,
                BannerDisplayDefinition.SC_BANNER_MESSAGE_SWITCH_INTERVAL, messageSwitchInterval);
        }

        private ChatData Next()
        {
            ChatData item;
            // Fails the test if no item arrives within ten seconds, instead of blocking forever.
            Assert.True(_received.TryTake(out item, 10000));
            return item;
        }

        [Fact]
        public void StoredConfigurationStartsPollingThatSendsNewestItemsUpToTheLoopNumberAndWithdrawsRemovedOnes()
        {
            // The items are written out of time order. With a loop number of 2, the two newest
            // (hours 10 and 9) are expected first, newest first.
            WriteFeed(_feed, Tuple.Create("oldest", 8, ""), Tuple.Create("newest", 10, ""), Tuple.Create("middle", 9, ""));
            Start("2");

            ChatData first = Next();
            Assert.Equal("newest", first.Entry);
            Assert.NotEmpty(first.image);
            Assert.Equal("middle", Next().Entry);
            // The plug-in keeps a local copy named XMLFile.xml in the temporary folder.
            Assert.True(File.Exists(Path.Combine(_folder, "XMLFile.xml")));

            // Rewriting the feed without the hour-9 item should produce a message flagged Delete
            // that carries that item's time. Any resends that arrive before it are skipped by the
            // loop.
            WriteFeed(_feed, Tuple.Create("oldest", 8, ""), Tuple.Create("newest", 10, ""));
            ChatData withdrawal;
            do
            {
                withdrawal = Next();
            }
            while (!withdrawal.Delete);
            Assert.Equal(Time(9), withdrawal.MessageTime);
        }

        [Fact]
        public void UnparsableIntegerSettingsFallBackToTheirDefaults()
        {
            WriteFeed(_feed, Tuple.Create("only", 8, ""));
            Start("many", "4.5");

            ChatData item = Next();
            // "many" and "4.5" do not parse as integers, so the defaults 20 and 1000 apply. Scroll
            // refresh was never stored and arrives as 100.
            Assert.Equal(20, item.FeedLoopNumber);
            Assert.Equal(1000, item.MessageSwitchInterval);
            Assert.Equal(100, item.ScrollRefreshInterval);
        }

        [Fact]
        public void WithoutAFeedLocationNothingStartsAndThePluginStillCloses()
        {
            WriteFeed(_feed, Tuple.Create("never", 8, ""));
            StoreConfiguration(BannerDisplayDefinition.ES_BANNER_XML_FILE_LOCATION, "", BannerDisplayDefinition.ES_BANNER_LOCAL_TEMP_FOLDER, _folder);
            // The sleep gives any polling that did start time to send something before the queue
            // is checked for emptiness.
            Thread.Sleep(600);
            Assert.Empty(_received);
            // Dispose closes the plug-in, whose processor never started.
        }

        [Fact]
        public void AFeedReadAgainReplacesTheRowsReadBefore()
        {
            var converter = new CConvertXML();
            WriteFeed(_feed, Tuple.Create("old", 8, ""), Tuple.Create("kept", 9, ""));
            // One converter processes two versions of the file, and only the second version's row
            // remains, so rows are replaced rather than appended.
            Assert.True(converter.ProcessFile(_feed, _folder));
            WriteFeed(_feed, Tuple.Create("kept", 9, ""));
            Assert.True(converter.ProcessFile(_feed, _folder));
            Assert.Equal("kept", converter.PDataSet.Tables[0].Rows.Cast<System.Data.DataRow>().Single()["BannerText"]);
        }

        [Fact]
        public void AMissingOrUnreadableFeedSendsNothingAndPollingGoesOn()
        {
            // Polling starts with no feed file, then reads a truncated XML document. Neither sends
            // anything, and a valid file written afterwards is still picked up.
            Start("5");
            Thread.Sleep(600);
            File.WriteAllText(_feed, "<Feed><Item>");
            Thread.Sleep(600);
            Assert.Empty(_received);

            WriteFeed(_feed, Tuple.Create("back", 8, ""));
            Assert.Equal("back", Next().Entry);
        }
    }
}
