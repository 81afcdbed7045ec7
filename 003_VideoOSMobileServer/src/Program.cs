/*
 * Picks how the process runs from its command-line switches, then does one of four things: runs
 * the service type T under ServiceBase.Run, shows a form built by the supplied factory around that
 * same service instance, or installs or uninstalls the executable. Debug logging is started first,
 * and only when a registry value is non-blank. The log is closed after the chosen mode returns.
 * The nested interfaces and class carry the form factory and the logging parameters that callers
 * pass in.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.ServiceProcess;
using VideoOS.Mobile.Utilities;
using VideoOS.Mobile.Windows.Log;

namespace VideoOS.Mobile.Server
{
    public class Program
    {
        public enum ServiceWorkModes
        {
            /// <summary>
            /// Running as a service in the background
            /// </summary>
            Service,
            /// <summary>
            /// Running as a dialog in the fore ground
            /// </summary>
            Dialog,
            /// <summary>
            /// Install service
            /// </summary>
            Install,
            /// <summary>
            /// Unistall service
            /// </summary>
            Unistall
        }

        public static void MainFunc<T>(string[] args, IMainFormFactory<T> mainFormFactory, IDebugLogParams debugLogParams) where T : System.ServiceProcess.ServiceBase, new()
        {
            // Runs first so that logging, when enabled, is already set up before the modes below
            // write to the log.
            CheckStartLog(debugLogParams);
            // With no recognized switch, the process runs as a Windows service.
            var mode = ServiceWorkModes.Service;
            if (args != null && args.Length > 0)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    // Only arguments of at least two characters that begin with '-' or '/' count.
                    // For example, "/I" becomes "i" after Substring and ToLower and selects
                    // Install, while "install" without a prefix is ignored. Unknown switches leave
                    // the mode unchanged.
                    if (args[i].Length > 1 && (args[i][0] == '-' || args[i][0] == '/'))
                    {
                        switch (args[i].Substring(1).ToLower())
                        {
                            case "install":
                            case "i":
                                mode = ServiceWorkModes.Install;
                                break;
                            case "uninstall":
                            case "u":
                                mode = ServiceWorkModes.Unistall;
                                break;
                            case "window":
                            case "w":
                            case "console":
                            case "c":
                            case "x":
                                mode = ServiceWorkModes.Dialog;
                                break;
                        }
                    }
                    // The first recognized switch wins: "-w -i" gives Dialog, because the loop
                    // stops as soon as the mode leaves Service.
                    if (mode != ServiceWorkModes.Service)
                        break;
                }
            }

            // The service is created in every mode, including install and uninstall, which is why
            // T must have a public parameterless constructor.
            T service = new T();
            ServiceBase[] ServicesToRun = new ServiceBase[] { service };
            // From here on, unhandled exceptions are written to the log as errors with their full
            // text.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(Unhandeled);
            // The entry assembly's location is the host executable path that the installer
            // registers or removes.
            string executablePath = System.Reflection.Assembly.GetEntryAssembly().Location;

            switch (mode)
            {
                case ServiceWorkModes.Service:
                    ServiceBase.Run(ServicesToRun);
                    break;

                case ServiceWorkModes.Dialog:
                    try
                    {
                        // Dialog mode runs the same service instance inside a form, and ShowDialog
                        // blocks until the form closes. An exception from creating or showing the
                        // form is logged by its message only, and then the mode ends.
                        Form mainForm = mainFormFactory.CreateMainForm(service);
                        mainForm.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Program", ex.Message);
                    }
                    break;
                case ServiceWorkModes.Install:
                    SelfInstaller.Install(executablePath);
                    break;
                case ServiceWorkModes.Unistall:
                    SelfInstaller.Uninstall(executablePath);
                    break;
            }
            // Reached after whichever mode returns, so the log is closed once at the end of the
            // run.
            Log.Close();
        }

        private static void Unhandeled(object sender, UnhandledExceptionEventArgs events)
        {
            Log.Error("Unhandled", string.Format("Unhandeled exception {0}", events.ExceptionObject.ToString()));
        }

        /// <summary>
        /// Starts file logging to FilePath only when the registry entry named by EnabledKeyName
        /// holds a non-blank "DebugLog" value. Any exception from reading the registry or starting
        /// the log is swallowed, so startup continues without logging.
        /// </summary>
        private static void CheckStartLog(IDebugLogParams debugLogParams)
        {
            try
            {
                bool enabled = false;
                ModifyRegistry mr = RegistryHelper.GetExplicitRegistryEntry(debugLogParams.EnabledKeyName);
                string debugLog = mr.Read("DebugLog");
                enabled = !string.IsNullOrWhiteSpace(debugLog);
                if (enabled)
                {
                    Log.LogInit(debugLogParams.FilePath, null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Lets the caller supply the form used in Dialog mode, built around the service that has
        /// already been created.
        /// </summary>
        public interface IMainFormFactory<T> where T : System.ServiceProcess.ServiceBase
        {
            Form CreateMainForm(T service);
        }

        /// <summary>
        /// Holds the registry key name checked for the debug switch and the log file path; both are
        /// set once in the constructor.
        /// </summary>
        public class DebugLogParams: IDebugLogParams
        {
            public DebugLogParams(string enabledKeyName, string filePath)
            {
                EnabledKeyName = enabledKeyName;
                FilePath = filePath;
            }

            public string EnabledKeyName { get; private set; }

            public string FilePath { get; private set; }
        }
        public interface IDebugLogParams
        {
            string EnabledKeyName { get; }

            string FilePath { get; }
        }
    }
}
