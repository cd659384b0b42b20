/*
 * Fetches one EFT system record by id through a stored procedure and returns the first row of the
 * result.
 */
using System.Data;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    internal class EftSystems : BaseDataObject
    {
        /// <summary>
        /// Gets the EFT System data.
        /// </summary>
        /// <param name="eftSystemId"></param>
        /// <returns></returns>
        internal DataRow GetEftSystem(int eftSystemId)
        {
            SetInputParameter("@EftSystemId", SqlDbType.Int, eftSystemId);
            DataTable dt = ExecuteDataTable("GCUSP_GetEftSystem", CommandType.StoredProcedure);

            // Only the first row is returned, and an empty result makes this indexer throw.
            return dt.Rows[0];
        }
    }
}
