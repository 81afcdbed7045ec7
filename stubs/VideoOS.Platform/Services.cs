// Stand-in for the platform API's background plug-in base, its login cache and its rights check;
// the host logs a user in and grants rights.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Background
{
    public abstract class BackgroundPlugin
    {
        public abstract Guid Id { get; }

        public abstract string Name { get; }

        public abstract void Init();

        public abstract void Close();

        /// <summary>
        /// The environments that the plug-in is started in.
        /// </summary>
        public abstract List<EnvironmentType> TargetEnvironments { get; }
    }
}

namespace VideoOS.Platform.Login
{
    public class LoginSettings
    {
        public string UserName { get; set; }
    }

    public static class LoginSettingsCache
    {
        private static readonly LoginSettings Settings = new LoginSettings {UserName = ""};

        /// <summary>
        /// The host logs the user in.
        /// </summary>
        public static void Login(string userName)
        {
            Settings.UserName = userName;
        }

        public static LoginSettings GetLoginSettings(FQID site)
        {
            return Settings;
        }
    }
}

namespace VideoOS.Platform.Util
{
    public static class SecurityAccess
    {
        private static readonly Dictionary<Guid, HashSet<string>> Granted = new Dictionary<Guid, HashSet<string>>();

        /// <summary>
        /// The host grants the logged-in user these rights on the plug-in, and only these.
        /// </summary>
        public static void SetPermissions(Guid pluginId, params string[] rights)
        {
            Granted[pluginId] = new HashSet<string>(rights);
        }

        /// <summary>
        /// Throws unless the right was granted.
        /// </summary>
        public static void CheckPermission(Guid pluginId, string right)
        {
            HashSet<string> rights;
            if (!Granted.TryGetValue(pluginId, out rights) || !rights.Contains(right))
            {
                throw new UnauthorizedAccessException("Permission " + right + " is not granted");
            }
        }
    }
}
