/*
 * Installs or uninstalls whatever the installer classes of an executable describe. It runs them
 * through AssemblyInstaller in a new install context, so the caller's command line is not passed
 * to them.
 */
using System.Collections;
using System.Configuration.Install;

namespace VideoOS.Mobile.Utilities
{
    /// <summary>
    /// Runs the installers that an executable declares with [RunInstaller(true)].
    /// </summary>
    public static class SelfInstaller
    {
        public static void Install(string path)
        {
            using (var installer = new AssemblyInstaller(path, null) {UseNewContext = true})
            {
                // Install fills this state and Commit reads it, so both calls must share one
                // Hashtable.
                var state = new Hashtable();
                installer.Install(state);
                installer.Commit(state);
            }
        }

        public static void Uninstall(string path)
        {
            using (var installer = new AssemblyInstaller(path, null) {UseNewContext = true})
            {
                // Uninstall runs with no saved state.
                installer.Uninstall(null);
            }
        }
    }
}
