/*
 * Describes the Windows service for installation. It runs as LocalSystem, starts automatically and
 * is named HostProgram.ServiceName, the name that Main gives MainService.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace MobileServerHost
{
    /// <summary>
    /// The installers that "-i" and "-u" run.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            Installers.Add(new ServiceProcessInstaller {Account = ServiceAccount.LocalSystem});
            Installers.Add(new ServiceInstaller {ServiceName = HostProgram.ServiceName, StartType = ServiceStartMode.Automatic});
        }
    }
}
