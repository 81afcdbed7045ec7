/*
 * Supports the BannerDisplay tests: it makes temporary folders holding an image and XML feed
 * files, stores the plug-in's configuration item with the platform, sends banner messages through
 * Communications, and lets a test thread act as a UI thread. Feed items and sent messages both
 * take their times from Time, so an hour number alone places an entry on one fixed day. Call
 * UseUiThread before anything registers for messages on that thread, because the router captures
 * SynchronizationContext.Current at registration. Pump then runs that thread's loop so that posted
 * messages arrive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using BannerDisplay;
using BannerDisplay.General;
using VideoOS.Platform;

namespace Program.Tests
{
    /// <summary>
    /// What the BannerDisplay tests share: the platform's part, feed files, and a UI thread's
    /// message loop.
    /// </summary>
    public static class BannerHelpers
    {
        /// <summary>
        /// One id for the whole test run, so every configuration item stored has the same ObjectId.
        /// </summary>
        private static readonly Guid ConfigurationItemId = Guid.NewGuid();

        public static string NewFolder()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each call gets a fresh folder
            // and tests never share files.
            string folder = Path.Combine(Path.GetTempPath(), "banner-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string WriteImage(string folder)
        {
            string path = Path.Combine(folder, "default.png");
            using (var bitmap = new Bitmap(8, 8))
            {
                bitmap.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        /// <summary>
        /// Writes a feed of (text, hours after midnight, user) items.
        /// </summary>
        public static void WriteFeed(string path, params Tuple<string, int, string>[] items)
        {
            new XElement("Feed", items.Select(i => new XElement("Item",
                new XElement("BannerText", i.Item1),
                new XElement("FGColour", "White"),
                new XElement("BGColour", "Blue"),
                new XElement("TextStyle", "DejaVu Sans"),
                new XElement("UserName", i.Item3),
                new XElement("ItemTime", Time(i.Item2).ToString("s"))))).Save(path);
        }

        public static DateTime Time(int hour)
        {
            return new DateTime(2026, 12, 14, hour, 0, 0);
        }

        /// <summary>
        /// Stores the plug-in's configuration item, replacing the one before.
        /// </summary>
        public static void StoreConfiguration(params string[] keysAndValues)
        {
            var item = new Item(new FQID {ServerId = EnvironmentManager.Instance.MasterSite.ServerId, ObjectId = ConfigurationItemId, Kind = BannerDisplayDefinition.BannerDisplayKind}, "BannerDisplay");
            // The arguments come in name/value pairs; an odd count, such as ("A", "1", "B"), reads
            // index 3 and throws IndexOutOfRangeException.
            for (int i = 0; i < keysAndValues.Length; i += 2)
            {
                item.Properties[keysAndValues[i]] = keysAndValues[i + 1];
            }
            Configuration.Instance.SaveItemConfiguration(BannerDisplayDefinition.BannerDisplayPluginId, item);
        }

        public static void Send(Communications sender, string entry, int hour, string user = "", int cycles = 0, int feedLoopNumber = 20)
        {
            // Only the entry, user, feed loop number, cycles and hour vary here; every other
            // argument is fixed.
            sender.SendMessage(entry, "White", "Blue", 12, "DejaVu Sans", 0, 0, 10, 10, 5, new Bitmap(4, 4), 0, 0, user, false, 20, 200, feedLoopNumber, cycles, Time(hour), false);
        }

        /// <summary>
        /// Makes this thread a UI thread: what registers here gets its messages through its loop.
        /// </summary>
        public static void UseUiThread()
        {
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
        }

        /// <summary>
        /// Runs this thread's message loop until the condition holds or the time is up.
        /// </summary>
        public static bool Pump(Func<bool> condition, int milliseconds = 15000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            // The condition is tested before each pass, with 10 ms between passes, so a condition
            // that already holds returns at once.
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            // A final check, so false means the time ran out.
            return condition();
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            // Depth-first: each control comes before its own children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] {c}.Concat(AllControls(c)));
        }

        public static T Field<T>(object target, string name)
        {
            // GetType gives the runtime type, so a private field declared on a base class is not
            // found and GetValue throws NullReferenceException.
            return (T) target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(target);
        }
    }
}
