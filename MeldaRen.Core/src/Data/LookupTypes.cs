/*
 * Turns the rows of a named lookup stored procedure into a list of name/value pairs, read through
 * a data reader on the members database.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    class LookupTypes:BaseDataObject
    {
        /// <summary>
        /// Default Constructor        
        /// </summary>
        public LookupTypes() : base(DatabasePrefix.Members) { }

        public List<LookupType> ExecuteLookupSP(string spName)
        {
            // Clearing parameters first stops values left from an earlier call being sent to this
            // procedure.
            ResetParameters();
            var result = new List<LookupType>();
            using (SqlDataReader dr = ExecuteStoredProc(spName))
            {
                while (dr.Read())
                {
                    result.Add(new LookupType{Name = Convert.ToString(dr["Description"]), Value = Convert.ToString(dr["ID"]), IsReadFromLookupTypeDataTable = false});
                }
            }
            return result;
        }
    }
}
