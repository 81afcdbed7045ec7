/*
 * Entry point of the BannerDisplay host. It needs at least three arguments, logs in as the given
 * or default account, grants the plug-in the given rights and then runs HostForm until it closes.
 */
using System;
using System.Windows.Forms;
using BannerDisplay;
using VideoOS.Platform.Login;
using VideoOS.Platform.Util;

namespace BannerDisplayHost
{
    /// <summary>
    /// Plays the platform's event server and client for the BannerDisplay plug-in, on the stand-in.
    /// </summary>
    public static class HostProgram
    {
        [STAThread]
        public static int Main(string[] args)
        {
            // With fewer than three arguments it prints the usage and exits with code 2.
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: BannerDisplayHost.exe <feed.xml> <temp folder> <default image> [login name] [rights, comma separated]");
                return 2;
            }
            LoginSettingsCache.Login(args.Length > 3 ? args[3] : @"DOMAIN\operator");
            // Rights are split on commas and empty entries dropped, so
            // "GENERIC_READ,,GENERIC_WRITE" gives two rights.
            string rights = args.Length > 4 ? args[4] : "GENERIC_READ,GENERIC_WRITE";
            SecurityAccess.SetPermissions(BannerDisplayDefinition.BannerDisplayPluginId, rights.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries));
            Application.Run(new HostForm(args[0], args[1], args[2]));
            // Reached only after the form has closed, since Application.Run blocks until then.
            return 0;
        }
    }
}
