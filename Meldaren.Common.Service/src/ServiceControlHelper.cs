namespace Meldaren.Common.Service
{
    using System;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;

    public class ServiceControlHelper
    {
        private const int STANDARD_RIGHTS_REQUIRED = 0xF0000;        
        private const int SERVICE_WIN32_OWN_PROCESS = 0x00000010;

        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerA")]
        private static extern IntPtr OpenSCManager(string lpMachineName, string lpDatabaseName, ServiceManagerRights dwDesiredAccess);
        [DllImport("advapi32.dll", EntryPoint = "OpenServiceA", CharSet = CharSet.Ansi)]
        private static extern IntPtr OpenService(IntPtr hSCManager, string lpServiceName, ServiceRights dwDesiredAccess);
        [DllImport("advapi32.dll", EntryPoint = "CreateServiceA")]
        private static extern IntPtr CreateService(IntPtr hSCManager, string lpServiceName, string lpDisplayName, ServiceRights dwDesiredAccess, int dwServiceType, ServiceBootFlag dwStartType, ServiceError dwErrorControl, string lpBinaryPathName, string lpLoadOrderGroup, IntPtr lpdwTagId, string lpDependencies, string lp, string lpPassword);
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfig2")]
        private static extern bool ChangeServiceConfig(IntPtr hService, ServiceConfig dwInfoLevel, IntPtr lpInfo);
        [DllImport("advapi32.dll")]
        private static extern int CloseServiceHandle(IntPtr hSCObject);
        [DllImport("advapi32.dll")]
        private static extern int QueryServiceStatus(IntPtr hService, SERVICE_STATUS lpServiceStatus);
        [DllImport("advapi32.dll", SetLastError = true)]
        private static extern int DeleteService(IntPtr hService);
        [DllImport("advapi32.dll")]
        private static extern int ControlService(IntPtr hService, ServiceControl dwControl, SERVICE_STATUS lpServiceStatus);
        [DllImport("advapi32.dll", EntryPoint = "StartServiceA")]
        private static extern int StartService(IntPtr hService, int dwNumServiceArgs, int lpServiceArgVectors);
        [DllImport("advapi32.DLL")]
        private static extern bool SetServiceStatus(IntPtr hServiceStatus, SERVICE_STATUS lpServiceStatus);

        /// <summary>
        /// Is service installed
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <returns></returns>
        public static bool ServiceIsInstalled(string ServiceName)
        {
            // Only connect access is needed, because the existence test is just whether a
            // query-status handle can be opened.
            IntPtr hSCM = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                // A zero handle is taken to mean "not installed", though an access failure also
                // yields zero and returns false.
                IntPtr hService = OpenService(hSCM, ServiceName, ServiceRights.QueryStatus);
                if (hService == IntPtr.Zero)
                    return false;
                CloseServiceHandle(hService);
                return true;
            }
            finally
            {
                CloseServiceHandle(hSCM);
            }
        }

        /// <summary>
        /// Install service
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <param name="DisplayName"></param>
        /// <param name="FileName"></param>
        public static void Install(string ServiceName, string DisplayName, string FileName, ServiceBootFlag bootMode)
        {
            // Creating a service requires the CreateService right on the manager handle, not only
            // Connect.
            IntPtr hSCM = OpenSCManager(ServiceManagerRights.Connect | ServiceManagerRights.CreateService);
            try
            {
                // Opening the service first turns an existing name into a clear exception instead
                // of a failed create.
                IntPtr hService = OpenService(hSCM, ServiceName, ServiceRights.QueryStatus | ServiceRights.Start);
                if (hService != IntPtr.Zero)
                    throw new ApplicationException("Service already exists");

                // The new service runs as its own process, with no load order group, tag,
                // dependencies or account; passing null for the account and password makes the
                // service manager use its default account.
                hService = CreateService( hSCM, ServiceName, DisplayName,
                    ServiceRights.QueryStatus | ServiceRights.Start, SERVICE_WIN32_OWN_PROCESS,
                    bootMode, ServiceError.Normal,
                    FileName, null, IntPtr.Zero, null, 
                    null, null);

                // CreateService returns zero on any failure, such as a bad path, missing rights or
                // a name taken between the check and the create.
                if (hService == IntPtr.Zero)
                    throw new ApplicationException("Failed to install service");
                CloseServiceHandle(hService);
            }
            finally
            {
                CloseServiceHandle(hSCM);
            }
        }

        /// <summary>
        /// Removes specified service from the service control manager database
        /// </summary>
        /// <param name="ServiceName"></param>
        public static void Uninstall(string ServiceName)
        {
            // Delete access is requested on the service handle below; the manager handle only
            // needs to connect.
            IntPtr hSCM = OpenSCManager(ServiceManagerRights.Connect | ServiceManagerRights.CreateService);
            try
            {
                IntPtr hService = OpenService(hSCM, ServiceName, ServiceRights.QueryStatus | ServiceRights.Stop | ServiceRights.Delete);
                if (hService == IntPtr.Zero)
                    throw new ApplicationException("Service not found");
                try
                {
                    // The service is stopped and awaited before deletion, so the entry is not left
                    // marked for delete while the process still runs.
                    StopService(hService, true);
                    DeleteService(hService);
                }
                finally
                {
                    CloseServiceHandle(hService);
                }
            }
            finally
            {
                CloseServiceHandle(hSCM);
            }
        }

        /// <summary>
        /// Sets the description of specified service
        /// </summary>
        /// <param name="ServiceName"></param>
        /// <param name="Description"></param>
        public static void SetDescription(string ServiceName, string Description)
        {
            IntPtr hSCM = OpenSCManager(ServiceManagerRights.Connect | ServiceManagerRights.CreateService);
            try
            {
                IntPtr hService = OpenService(hSCM, ServiceName, ServiceRights.ChangeConfig);
                if (hService == IntPtr.Zero)
                    throw new ApplicationException("Service not found");
                // Both pointers start at zero so the finally block frees only what was actually
                // allocated.
                IntPtr descr = IntPtr.Zero;
                IntPtr descrptr = IntPtr.Zero;
                try
                {
                    // The description info level expects a structure whose only field is a pointer
                    // to the text. The text is copied to ANSI because ChangeServiceConfig2 is
                    // bound without a CharSet, so strings go out as ANSI.
                    descr = Marshal.StringToHGlobalAnsi(Description);
                    // This block plays that one-field structure; it holds the address of the text.
                    descrptr = Marshal.AllocHGlobal(IntPtr.Size);
                    Marshal.WriteIntPtr(descrptr, descr);
                    ChangeServiceConfig(hService, ServiceConfig.DESCRIPTION, descrptr);                  
                }
                finally
                {
                    // Both blocks are freed after the call returns, because the service manager
                    // keeps its own copy of the description.
                    if (descr != IntPtr.Zero)
                        Marshal.FreeHGlobal(descr);
                    if (descrptr != IntPtr.Zero)
                        Marshal.FreeHGlobal(descrptr);
                    CloseServiceHandle(hService);
                }
            }
            finally
            {
                CloseServiceHandle(hSCM);
            }
        }

        /// <summary>
        /// Sets the delayedAutostart flag of the specified service.
        /// <br/> A service that is installed with automatic start
        /// will then be started as Automatic (Delayed Start)
        /// </summary>
        /// <param name="ServiceName"></param>
        public static void SetServiceToDelayStart(string ServiceName)
        {
            IntPtr hSCM = OpenSCManager(ServiceManagerRights.Connect | ServiceManagerRights.CreateService);
            try
            {
                IntPtr hService = OpenService(hSCM, ServiceName, ServiceRights.ChangeConfig);
                if (hService == IntPtr.Zero)
                    throw new ApplicationException("Service not found");

                // The block is allocated inside the try, so a failure before allocation leaves it
                // at zero and nothing is freed.
                IntPtr delayedAutoStart = IntPtr.Zero;

                try
                {
                    // create struct and pass to function
                    SERVICE_DELAYED_AUTO_START_INFO delayedStart = new SERVICE_DELAYED_AUTO_START_INFO();
                    // This only takes effect for services whose start type is AutoStart; other
                    // start types ignore the flag.
                    delayedStart.DelayedAutostart = true;

                    // now make the change                    
                    delayedAutoStart = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SERVICE_DELAYED_AUTO_START_INFO)));
                    // StructureToPtr marshals the bool as a 4-byte Win32 BOOL, which is the layout
                    // the info level reads.
                    Marshal.StructureToPtr(delayedStart, delayedAutoStart, true);
                    ChangeServiceConfig(hService, ServiceConfig.DELAYED_AUTO_START_INFO, delayedAutoStart);
                }
                finally
                {
                    if (delayedAutoStart != IntPtr.Zero)
                        Marshal.FreeHGlobal(delayedAutoStart);
                    CloseServiceHandle(hService);
                }
            }
            finally
            {
                CloseServiceHandle(hSCM);
            }
        }

        public static void StartService(string name)
        {
            // Returns as soon as the start request is sent; the service may still be starting.
            StartService(name, false);
        }

        public static void StartService(string name, bool waitUntilStarted)
        {
            IntPtr hSCM = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                IntPtr hService = OpenService(hSCM, name, ServiceRights.QueryStatus | ServiceRights.Start);
                if (hService == IntPtr.Zero)
                    throw new ApplicationException("Could not open service");
                try
                {
                    StartService(hService, waitUntilStarted);
                }
                finally
                {
                    CloseServiceHandle(hService);
                }
            }
            finally
            {
                CloseServiceHandle(hSCM);
            }
        }

        /// <summary>
        /// Stops (without waiting until the service is stopped) the specified service
        /// </summary>
        /// <param name="name"></param>
        public static void StopService(string name)
        {
            StopService(name, false);
        }

        /// <summary>
        /// Stops the specified service
        /// </summary>
        /// <param name="name"></param>
        /// <param name="waitUntilStopped">
        /// <code>True</code> - this method waits until the service is stopped.
        /// <code>False</code> - this method is completed as soon as the stop request was sent to the service control manager  
        /// </param>
        public static void StopService(string name, bool waitUntilStopped)
        {
            IntPtr hSCM = OpenSCManager(ServiceManagerRights.Connect);
            try
            {
                IntPtr hService = OpenService(hSCM, name, ServiceRights.QueryStatus | ServiceRights.Stop);
                if (hService == IntPtr.Zero)
                    throw new ApplicationException("Could not open service");
                try
                {
                    StopService(hService, waitUntilStopped);
                }
                finally
                {
                    CloseServiceHandle(hService);
                }
            }
            finally
            {
                CloseServiceHandle(hSCM);
            }
        }

        /// <summary>
        /// Checks whether a specified service is running or stopped
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static ServiceState GetServiceState(string name)
        {            
            // The status object is created outside the try so its state can be read after both
            // handles are closed.
            SERVICE_STATUS status = new SERVICE_STATUS();

            IntPtr hSCM = OpenSCManager(ServiceManagerRights.Connect);
            try
            {                
                IntPtr hService = OpenService(hSCM, name, ServiceRights.QueryStatus);
                if (hService == IntPtr.Zero)
                    throw new ApplicationException("Could not open service");
                try
                {
                    // A zero return means the query failed, and status fields would then still
                    // hold their defaults.
                    if (QueryServiceStatus(hService, status) == 0)
                        throw new ApplicationException("Could not query service");                    
                }
                finally
                {
                    CloseServiceHandle(hService);
                }
            }
            finally
            {
                CloseServiceHandle(hSCM);
            }
            // The raw current-state value maps onto ServiceState because its members 1 to 7 match
            // the manager's state codes.
            return status.dwCurrentState;
        }

        /// <summary>
        /// Sets the current state of a service.
        /// <br/>WARNING: by reporting that the service is stopped
        /// you are in effect giving windows permission to end your service almost immediately
        /// </summary>
        /// <param name="hService">The status handle of the service</param>
        /// <param name="state"></param>
        public static void SetServiceState(IntPtr hService, SERVICE_STATUS state)
        {
            // The handle must be the status handle the service got at registration, not a handle
            // from OpenService.
            SetServiceStatus(hService, state);
        }

        private ServiceControlHelper()
        {
        }

        private static IntPtr OpenSCManager(ServiceManagerRights dwDesiredAccess)
        {
            // Null machine and database names select the local computer and its active services
            // database.
            return OpenSCManager(null, null, dwDesiredAccess);
        }

        /// <summary>
        /// Starts the specified service
        /// </summary>
        /// <param name="hService"></param>
        /// <param name="waitStarted">
        /// <code>True</code> - the methods waits until the service is running 
        /// <code>False</code> - the methods sends the start request, to the service control manager and directly returns - NOW!
        /// </param>
        private static void StartService(IntPtr hService, bool waitStarted)
        {
            // Zero arguments and a null vector start the service without command-line arguments.
            // The return value is not checked, so a failed start shows up as a wait that ends
            // without the desired state, which then throws.
            StartService(hService, 0, 0);
            if (waitStarted && !WaitForServiceStatus(hService, ServiceState.Started))
                throw new ApplicationException("Service did not start");
        }

        /// <summary>
        /// Stops the specified service
        /// </summary>
        /// <param name="hService"></param>
        /// <param name="waitStopped">
        /// <code>True</code> - the methods waits until the service is stopped 
        /// <code>False</code> - the methods sends the stop request, to the service control manager and directly returns 
        /// </param>
        private static void StopService(IntPtr hService, bool waitStopped)
        {
            SERVICE_STATUS status = new SERVICE_STATUS();
            // The stop request's result is not checked; Uninstall relies on the wait below and on
            // DeleteService to finish the job.
            ControlService(hService, ServiceControl.Stop, status);
            if (waitStopped)
                WaitForServiceStatus(hService, ServiceState.Stopped);            
        }

        // Waits for the specified service status.
        private static bool WaitForServiceStatus(IntPtr hService, ServiceState DesiredStatus)
        {
            SERVICE_STATUS status = new SERVICE_STATUS();
            
            // A service already in the desired state returns at once without sleeping.
            QueryServiceStatus(hService, status);
            if (status.dwCurrentState == DesiredStatus)
                return true;
            
            int dwStartTickCount;
            int dwOldCheckPoint;

            dwStartTickCount = Environment.TickCount;
            dwOldCheckPoint = status.dwCheckPoint;            
                
            // An initial short pause gives the service time to report its first transitional
            // state.
            System.Threading.Thread.Sleep(500);

            while (status.dwCurrentState != DesiredStatus)
            {
                // The poll interval is a tenth of the wait hint, clamped to 1 to 10 seconds. For
                // example, a 30000 ms hint polls every 3000 ms, 5000 ms gives 500 and is raised to
                // 1000, and 200000 ms gives 20000 and is cut to 10000.
                int cTick = status.dwWaitHint / 10;
                
                if (cTick < 1000) cTick = 1000;
                else if (cTick > 10000) cTick = 10000;

                System.Threading.Thread.Sleep(cTick);

                // If the status cannot be queried, the loop stops and the last known state decides
                // the result.
                if (QueryServiceStatus(hService, status) == 0)
                    break;
                
                // A rising checkpoint shows the service is making progress, so the timeout window
                // restarts from now.
                if (status.dwCheckPoint > dwOldCheckPoint)
                {                        
                    dwStartTickCount = Environment.TickCount;
                    dwOldCheckPoint = status.dwCheckPoint;
                }
                else
                {                        
                    // With no progress for longer than the wait hint, the wait gives up. TickCount
                    // subtraction stays correct across its wraparound.
                    if ((Environment.TickCount - dwStartTickCount) > status.dwWaitHint)
                    {                            
                        break;
                    }
                }
            }
            // True only when the desired state was actually reached; a timeout or query failure
            // yields false.
            return (status.dwCurrentState == DesiredStatus);
        }
    }    
}
