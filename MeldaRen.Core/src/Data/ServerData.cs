/*
 * Reads the server's identifying Guid from the system database through one stored procedure and
 * returns it as a Guid.
 */
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using Microsoft.Win32;
using System;
using System.Data.SqlTypes;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    public class ServerData : BaseDataObject, IServerData
    {
        public ServerData()
            : base(DatabasePrefix.System)
        { }

        public ServerData(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        { }

        /// <summary>
        /// Returns Guid.Empty when the scalar result is null; any other result is cast straight to
        /// Guid.
        /// </summary>
        public Guid GetServerGuid()
        {
            Guid serverGuid = Guid.Empty;
            ResetParameters();

            object result = ExecuteScalar("GCUSP_GetServerGuid");

            if (result != null)
            {
                serverGuid = (Guid)result;
            }
            return serverGuid;

        }
    }
}
