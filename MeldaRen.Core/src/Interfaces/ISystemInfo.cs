/*
 * Declares one call that returns the system information result object.
 */
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Interfaces
{
    public interface ISystemInfo
    {
        SystemInfo GetSystemInfo();
    }
}
