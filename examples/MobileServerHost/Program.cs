/*
 * Entry point of the mobile server host. It sets the service name and picks a log file beside the
 * executable. It then passes the arguments, a factory for the dialog window and the debug log
 * settings to Program.MainFunc.
 */
using System;
using System.IO;
using System.Windows.Forms;
using VideoOS.Mobile.Server.Utilities;

namespace MobileServerHost
{
    /// <summary>
    /// A host executable of the mobile server: hands its switches to Program.MainFunc.
    /// </summary>
    public static class HostProgram
    {
        public const string ServiceName = "MobileServerHost";
        public const string DebugLogKey = @"HKEY_CURRENT_USER\Software\MobileServerHost";

        [STAThread]
        public static void Main(string[] args)
        {
            // Set before MainFunc runs. It comes from the same ServiceName constant that
            // ProjectInstaller installs under, so the two names match.
            MainService<Worker>.MainServiceName = ServiceName;
            // BaseDirectory rather than the working directory, which for a Windows service is not
            // the executable's folder.
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MobileServerHost.log");
            VideoOS.Mobile.Server.Program.MainFunc(args, new MainFormFactory(), new VideoOS.Mobile.Server.Program.DebugLogParams(DebugLogKey, logPath));
        }

        private class MainFormFactory : VideoOS.Mobile.Server.Program.IMainFormFactory<MainService<Worker>>
        {
            /// <summary>
            /// Each call builds a new MainForm around the service that MainFunc passes in.
            /// </summary>
            public Form CreateMainForm(MainService<Worker> service)
            {
                return new MainForm(service);
            }
        }
    }
}
