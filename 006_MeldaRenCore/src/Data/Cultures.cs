using System.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Returns the configured cultures and the system cultures as raw DataTables.
    /// </summary>
    public class Cultures : BaseDataObject
    {
        public DataTable GetCultures()
        {
            return ExecuteDataTable(spName: "GCUSP_GetConfig_Cultures", spType: CommandType.StoredProcedure);
        }

        public DataTable GetSystemCultures()
        {
            return ExecuteDataTable(spName: "GCUSP_GetSystem_Cultures", spType: CommandType.StoredProcedure);
        }

        public Cultures(){}

        public Cultures(string dbName, string serverName)
            :base(dbName, serverName){}
    }
}
