using System.ServiceProcess;
using Meldaren.WebProtocol;

namespace AccessControlHardwareService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main(string[] args)
        {            
            AccessControlHardwareService svc = new AccessControlHardwareService();

            //Process the install/uninstall process
            bool isInstalling = svc.ProcessArgs(args);

            //If not installing/uninstalling then start the service
            if (!isInstalling)
            {
                //Allow the latest security protocol so the service can connect to the web API
                ProtocolHelper.AllowLatestProtocol();
                ServiceBase.Run(svc);
            }
        }
    }
}
