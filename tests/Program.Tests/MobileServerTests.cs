/*
 * Tests the mobile server's service wrapper and its host executable. MainService is checked with a
 * worker that counts its starts and stops in static fields, which shows that repeated StartService
 * and StopService calls reach the worker only once. The host runs under mono with a free prefix
 * passed through an environment variable. HostShowsDialog treats an answer on that prefix as proof
 * the dialog started the service, and a clean exit as proof it did not. The debug-log test sets a
 * current-user registry value around a second run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Microsoft.Win32;
using VideoOS.Mobile.Portable.Interfaces;
using VideoOS.Mobile.Server.Utilities;
using Xunit;

namespace Program.Tests
{
    public class MobileServerTests
    {
        public class CountingWorker : IControl
        {
            /// <summary>
            /// The counters are static, so they are visible whatever worker instance MainService
            /// creates; the test resets them first.
            /// </summary>
            public static int Started;
            public static int Stopped;

            public void Start()
            {
                Started++;
            }

            public void Stop()
            {
                Stopped++;
            }
        }

        [Fact]
        public void MainServiceRunsOneWorkerHoweverOftenStarted()
        {
            CountingWorker.Started = CountingWorker.Stopped = 0;
            var service = new MainService<CountingWorker>();
            // Starting twice runs one worker, and stopping twice stops it once.
            service.StartService();
            service.StartService();
            Assert.True(service.Running);
            Assert.Equal(1, CountingWorker.Started);
            service.StopService(true);
            service.StopService(true);
            Assert.False(service.Running);
            Assert.Equal(1, CountingWorker.Stopped);
        }

        private static readonly string HostExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MobileServerHost.exe");

        /// <summary>
        /// Runs the host executable with the switches; true when its dialog came up and started the
        /// service, which then answers on its prefix until the process is ended.
        /// </summary>
        private static bool HostShowsDialog(params string[] args)
        {
            string prefix = "http://127.0.0.1:" + HttpListenerTests.FreePort() + "/";
            // The executable path is quoted so spaces in the base directory stay in one argument.
            var start = new ProcessStartInfo("mono", "\"" + HostExe + "\" " + string.Join(" ", args)) {UseShellExecute = false};
            start.EnvironmentVariables["MOBILE_SERVER_PREFIX"] = prefix;
            using (Process host = Process.Start(start))
            {
                try
                {
                    // Probes every 200 ms while the host runs, and the first successful download
                    // returns true.
                    while (!host.WaitForExit(200))
                    {
                        try
                        {
                            new WebClient().DownloadString(prefix);
                            return true;
                        }
                        catch (WebException)
                        {
                        }
                    }
                    // A host that exits on its own must exit with code 0 for a false result to
                    // count.
                    Assert.Equal(0, host.ExitCode);
                    return false;
                }
                finally
                {
                    // A host whose service answered is still running, so it is killed and waited
                    // for before the next run.
                    if (!host.HasExited)
                    {
                        host.Kill();
                        host.WaitForExit();
                    }
                }
            }
        }

        /// <summary>
        /// Only the first switch the host recognises counts. In the second case -w, which on its
        /// own shows the dialog, comes after -u and has no effect, and a bare "w" is not
        /// recognised.
        /// </summary>
        [Theory]
        [InlineData(true, "/q", "-X")]
        [InlineData(false, "-u", "-w")]
        [InlineData(false, "w")]
        public void HostShowsTheDialogOnlyWhenItsSwitchIsTheFirstRecognised(bool dialog, params string[] args)
        {
            Assert.Equal(dialog, HostShowsDialog(args));
        }

        [Fact]
        public void DebugLogIsWrittenOnlyWhenTheRegistryValueIsSet()
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MobileServerHost.log");
            const string key = @"Software\MobileServerHost";
            // The log is deleted first, so any log found later can only come from the run with the
            // value set.
            File.Delete(logPath);
            Assert.True(HostShowsDialog("-w"));
            Assert.False(File.Exists(logPath));

            using (RegistryKey debugKey = Registry.CurrentUser.CreateSubKey(key))
            {
                debugKey.SetValue("DebugLog", "1");
            }
            try
            {
                Assert.True(HostShowsDialog("-w"));
            }
            finally
            {
                // The value is removed even when the run fails, so later runs do not write the
                // log.
                using (RegistryKey debugKey = Registry.CurrentUser.CreateSubKey(key))
                {
                    debugKey.DeleteValue("DebugLog");
                }
            }
            Assert.Contains("Service is starting", File.ReadAllText(logPath));
        }
    }
}
