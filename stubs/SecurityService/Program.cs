// Security service stand-in: the product maker's sign-in (security) service can't be had, so this plain SOAP
// service stands in for it on 127.0.0.1. It hosts, with WCF ServiceHost and BasicHttpBinding, the two services
// the code calls: http://127.0.0.1:PORT/Services/AuthenticationService.svc (sign-in with user name and password,
// token check, logout through ClearCache, sign-in with database credentials) and .../SecurityAdminService.svc
// (the admin calls the installers make). The contracts are 019's own interfaces. It keeps what the admin calls
// save (applications, feature sets, features, roles, permissions, users, event types, third-party systems,
// configuration) in memory and in a data file of its own, and answers the gets from what it holds. It signs in
// a user whose name and password match one it holds, gives a token and accepts that token until logout.
// With HttpsPort set it serves the two services over https too (https://127.0.0.1:HTTPSPORT/Services/..., transport
// security as the installers' clients use): Mono's HttpListener takes the certificate and key for that port from
// .mono/httplistener/HTTPSPORT.cer and .pvk in the user's config folder (XDG_CONFIG_HOME), which start.sh makes.
// Settings (App.config, or environment variables SECURITY_STANDIN_<NAME>): Port, HttpsPort, AdminUserName,
// AdminPassword (the user held from the start, a global super admin) and DataFile.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;
using Meldaren.Security.Client.Common.SecurityAdminService;

namespace SecurityServiceStandIn
{
    static class Program
    {
        static void Main()
        {
            int port = int.Parse(Setting("Port", "18090"));
            string dataFile = Setting("DataFile", "");
            if (dataFile != "" && !Path.IsPathRooted(dataFile))
                dataFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dataFile);

            var store = new SecurityStore(dataFile, Setting("AdminUserName", "admin"), Setting("AdminPassword", "admin"));
            string baseAddress = "http://127.0.0.1:" + port + "/Services/";
            string httpsPort = Setting("HttpsPort", "");
            string httpsAddress = "https://127.0.0.1:" + httpsPort + "/Services/";

            var hosts = new List<ServiceHost>
            {
                NewHost(new AuthenticationService(store), typeof(IAuthenticationServiceHost), NewBinding(), baseAddress + "AuthenticationService.svc"),
                NewHost(new SecurityAdminService(store), typeof(ISecurityAdminService), NewBinding(), baseAddress + "SecurityAdminService.svc"),
            };
            // https in hosts of its own: Mono opens but never starts an https endpoint beside an http one in one host
            if (httpsPort != "")
            {
                hosts.Add(NewHost(new AuthenticationService(store), typeof(IAuthenticationServiceHost), NewBinding(BasicHttpSecurityMode.Transport), httpsAddress + "AuthenticationService.svc"));
                hosts.Add(NewHost(new SecurityAdminService(store), typeof(ISecurityAdminService), NewBinding(BasicHttpSecurityMode.Transport), httpsAddress + "SecurityAdminService.svc"));
            }
            foreach (ServiceHost host in hosts)
                host.Open();
            Console.WriteLine("Security service stand-in listening on {0}{1} (AuthenticationService.svc, SecurityAdminService.svc)", baseAddress, httpsPort != "" ? " and " + httpsAddress : "");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => stop.Set();
            stop.WaitOne();
            foreach (ServiceHost host in hosts)
                host.Close();
        }

        static ServiceHost NewHost(object service, Type contract, Binding binding, string address)
        {
            // no base address: the hosts would all claim it for their help pages
            var host = new ServiceHost(service);
            host.AddServiceEndpoint(contract, binding, address);
            host.Description.Behaviors.Add(new FaultsAsSent());
            return host;
        }

        /// <summary>
        /// Sends a FaultException the service throws as that fault (reason and detail). Mono's dispatcher would
        /// otherwise answer every exception with its generic internal-error fault, where .NET's sends faults as thrown.
        /// </summary>
        class FaultsAsSent : IServiceBehavior, IErrorHandler
        {
            public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
            {
                foreach (ChannelDispatcher dispatcher in host.ChannelDispatchers)
                    dispatcher.ErrorHandlers.Add(this);
            }

            public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
            {
                var faultException = error as FaultException;
                if (faultException != null)
                    fault = Message.CreateMessage(version, faultException.CreateMessageFault(), faultException.Action);
            }

            public bool HandleError(Exception error) => false;
            public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters) { }
            public void Validate(ServiceDescription description, ServiceHostBase host) { }
        }

        // Exact: Mono's HttpListener then listens on the address's host (127.0.0.1) only, not on every address
        static BasicHttpBinding NewBinding(BasicHttpSecurityMode mode = BasicHttpSecurityMode.None) =>
            new BasicHttpBinding(mode) { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue, HostNameComparisonMode = HostNameComparisonMode.Exact };

        public static string Setting(string name, string fallback) =>
            Environment.GetEnvironmentVariable("SECURITY_STANDIN_" + name.ToUpperInvariant()) ?? ConfigurationManager.AppSettings[name] ?? fallback;
    }
}
