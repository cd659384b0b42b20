/*
 * Declares one method, GetServerGuid, which returns a Guid.
 */
using System;

namespace MeldaRen.Core.Data
{
    public interface IServerData
    {
        Guid GetServerGuid();
    }
}
