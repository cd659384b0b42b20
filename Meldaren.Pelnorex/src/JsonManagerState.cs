using Newtonsoft.Json;
using Meldaren.Pelnorex.Response;
using Meldaren.Pelnorex.Request;

namespace Meldaren.Pelnorex
{
    /// <summary>
    /// Connection lifecycle states, roughly in the order a session passes through them; Error is
    /// not part of that sequence.
    /// </summary>
    public enum JsonManagerState
    {
        NotSet,
        Connecting,
        Authenticating,
        ConnectedSettingClientName,
        Connected,
        Error,
        DeviceAdded,
        ReadyForCardSwipes,
        // Names the hardware service waits on before adding a reader: the log-in has finished
        // (Connected) or a reader is already running (ReadyForCardSwipes, where locker data arrives).
        DeviceInfoReceived = Connected,
        LockerDataReceived = ReadyForCardSwipes,
    }
}
