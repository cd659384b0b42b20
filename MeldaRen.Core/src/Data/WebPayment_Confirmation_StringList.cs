/*
 * Saves and reads key/value string items grouped by a reference number and a type, through two
 * stored procedures on the inherited BaseDataObject.
 */
using System;
using System.Data;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    public class WebPayment_Confirmation_StringList : BaseDataObject
    {
        public void SaveItem(int reference, int type, string key, string value)
        {
            ResetParameters();
            SetInputParameter("@Reference", SqlDbType.Int, reference);
            SetInputParameter("@Type", SqlDbType.Int, type);
            // Key and value are sent with sizes 50 and 4000; the scalar result of the save
            // procedure is discarded.
            SetInputParameter("@StringKey", SqlDbType.NVarChar, 50, key);
            SetInputParameter("@Value", SqlDbType.NVarChar, 4000, value);

            ExecuteScalar("GCUSP_SaveWebPayment_Confirmation_StringListItem");
        }

        /// <summary>
        /// Returns the procedure's table directly, without checking for null or empty results.
        /// </summary>
        public DataTable RetrieveItems(int reference, int type)
        {
            ResetParameters();
            SetInputParameter("@Reference", SqlDbType.Int, reference);
            SetInputParameter("@Type", SqlDbType.Int, type);
            return ExecuteDataTable("GCUSP_RetrieveWebPayment_Confirmation_StringListItems", CommandType.StoredProcedure);
        }
    }
}
