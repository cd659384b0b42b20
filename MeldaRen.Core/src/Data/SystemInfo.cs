/*
 * Reads the system key/value rows from GCUSP_GetSystemInfo on the database chosen by
 * DatabasePrefix.System and copies three version values into a result SystemInfo object.
 * GetSystemInfo runs the procedure, and PopulateValues walks the rows, matching each row's ID to a
 * property.
 */
using System;
using System.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Data
{
    public class SystemInfo : BaseDataObject
    {
        public SystemInfo()
            : base(DatabasePrefix.System)
        {

        }

       
        /// <summary>
        /// Gets the system details.
        /// </summary>
        /// <returns></returns>
        public Transport.ResultObjects.SystemInfo GetSystemInfo()
        {
            DataTable dataTable=  ExecuteDataTable("GCUSP_GetSystemInfo", CommandType.StoredProcedure);
            Transport.ResultObjects.SystemInfo systemInfo = PopulateValues(dataTable);

            return systemInfo;
        }

        private Transport.ResultObjects.SystemInfo PopulateValues(DataTable dataTable)
        {
            var systemInfo = new Transport.ResultObjects.SystemInfo();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                var val = Convert.ToString(dataRow["Val"]);
                var id = Convert.ToString(dataRow["ID"]);
                // The string switch is case-sensitive, and rows with any other ID are ignored. If
                // an ID repeats, the last row wins, and with no matching rows the result keeps its
                // default property values.
                switch (id)
                {
                    case "CoreVersion":
                        systemInfo.CoreDBVersion = val;
                        break;
                    case "MWSVersion":
                        systemInfo.MWSDBVersion = val;
                        break;
                    case "IMVersion":
                        systemInfo.IMDBVersion = val;
                        break;
                }
            }
            return systemInfo;
        }
    }
}
