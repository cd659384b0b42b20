namespace Meldaren.Common.Service
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Delayed auto-start setting of a service
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SERVICE_DELAYED_AUTO_START_INFO
    {
        /// <summary>
        /// Marshalled as a 4-byte BOOL, matching the native structure's single field.
        /// </summary>
        public bool DelayedAutostart;
    }
    
    /// <summary>
    /// Status of a service as the service control manager reads and sets it (the native SERVICE_STATUS).
    /// A class, so it is passed by reference to the advapi32 calls; the type is an own-process service,
    /// the only kind ServiceControlHelper installs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class SERVICE_STATUS
    {
        public int dwServiceType = 0x00000010;
        public ServiceState dwCurrentState = 0;
        public int dwControlsAccepted = 0;
        public int dwWin32ExitCode = 0;
        public int dwServiceSpecificExitCode = 0;
        public int dwCheckPoint = 0;
        public int dwWaitHint = 0;
    }

    /// <summary>
    /// Service Launch mode
    /// </summary>   
    public enum ServiceBootFlag
    {
        /// <summary>
        /// Values match the native start types. Start and SystemStart apply only to drivers, so
        /// they fail for SERVICE_WIN32_OWN_PROCESS.
        /// </summary>
        Start = 0x00000000,
        SystemStart = 0x00000001,
        AutoStart = 0x00000002,
        DemandStart = 0x00000003,
        Disabled = 0x00000004,
    }

    /// <summary>
    /// Service configuration info level
    /// </summary>
    public enum ServiceConfig : int
    {
        /// <summary>
        /// Each value is a native info level for ChangeServiceConfig2 and selects the structure
        /// layout the pointer must reference.
        /// </summary>
        DESCRIPTION = 1,
        FAILURE_ACTIONS = 2,
        DELAYED_AUTO_START_INFO = 3,
        FAILURE_ACTIONS_FLAG = 4,
        SERVICE_SID_INFO = 5,
        REQUIRED_PRIVILEGES_INFO = 6,
        PRESHUTDOWN_INFO = 7,
        TRIGGER_INFO = 8,
        PREFERRED_NODE = 9
    }

    /// <summary>
    /// Service Control Code
    /// </summary>
    public enum ServiceControl
    {
        /// <summary>
        /// Only Stop is used here; the caller's service handle must hold the matching access right
        /// for each code.
        /// </summary>
        Stop = 0x00000001,
        Pause = 0x00000002,
        Continue = 0x00000003,
        Interrogate = 0x00000004,
        Shutdown = 0x00000005,
        ParamChange = 0x00000006,
        NetBindAdd = 0x00000007,
        NetBindRemove = 0x00000008,
        NetBindEnable = 0x00000009,
        NetBindDisable = 0x0000000A
    }

    /// <summary>
    /// Service Control Failure flag
    /// </summary>
    public enum ServiceError
    {
        Ignore = 0x00000000,
        /// <summary>
        /// Normal makes the system log a start failure and continue booting.
        /// </summary>
        Normal = 0x00000001,
        Severe = 0x00000002,
        Critical = 0x00000003,
    }

    /// <summary>
    /// Service Manager Security Flags
    /// </summary>
    [FlagsAttribute]
    public enum ServiceManagerRights
    {
        Connect = 0x00000001,
        CreateService = 0x00000002,
        EnumerateService = 0x00000004,
        Lock = 0x00000008,
        QueryLockStatus = 0x00000010,
        ModifyBootConfig = 0x00000020,

        /// <summary>
        /// The standard rights required include delete, read control, write DAC and write owner.
        /// </summary>
        StandardRightsRequired = 0xF0000,
        AllAccess = StandardRightsRequired |
                    Connect | CreateService |
                    EnumerateService | Lock | QueryLockStatus | ModifyBootConfig,
    }

    /// <summary>
    /// Service Rights Security Flags
    /// </summary>
    [FlagsAttribute]
    public enum ServiceRights
    {
        QueryConfig = 0x00000001,
        ChangeConfig = 0x00000002,
        QueryStatus = 0x00000004,
        EnumerateDependants = 0x00000008,
        Start = 0x00000010,
        Stop = 0x00000020,
        PauseContinue = 0x00000040,
        Interrogate = 0x00000080,
        UserDefinedControl = 0x00000100,
        /// <summary>
        /// Delete is a standard right, so it sits outside the service-specific low bits; it is also
        /// contained in StandardRightsRequired.
        /// </summary>
        Delete = 0x00010000,
        StandardRightsRequired = 0xF0000,
        AllAccess = StandardRightsRequired |
                    QueryConfig | ChangeConfig |
                    QueryStatus | EnumerateDependants | Start | Stop | PauseContinue |
                    Interrogate | UserDefinedControl
    }

    /// <summary>
    /// Service Control State Flag
    /// </summary>
    public enum ServiceState
    {
        /// <summary>
        /// Unknown and NotFound are never returned by the service manager; only 1 to 7 are native
        /// state codes.
        /// </summary>
        Unknown = -1, // The state cannot be (has not been) retrieved.
        NotFound = 0, // The service is not known on the host server.
        Stopped = 1,
        Starting = 2,
        Stopping = 3,
        /// <summary>
        /// Started is the native running state, and WaitForServiceStatus waits for it after a
        /// start.
        /// </summary>
        Started = 4,
        Resuming = 5,
        Pausing = 6,
        Paused = 7
    }
}
