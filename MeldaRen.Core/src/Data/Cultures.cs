/*
 * Reads culture lists as DataTables by running one of two parameterless stored procedures through
 * the base data object. The constructors either use the base defaults or name a database and
 * server.
 */
using System.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    public class Cultures : BaseDataObject
    {
        public DataTable GetCultures()
        {
            return ExecuteDataTable(storedProcName: "GCUSP_GetConfig_Cultures", commandType: CommandType.StoredProcedure);
        }

        public DataTable GetSystemCultures()
        {
            return ExecuteDataTable(storedProcName: "GCUSP_GetSystem_Cultures", commandType: CommandType.StoredProcedure);
        }

        public Cultures(){}

        public Cultures(string dbName, string serverName)
            :base(dbName, serverName){}
    }
}
