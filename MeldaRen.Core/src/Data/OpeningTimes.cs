/*
 * Fetches opening-time slots for resources and resource groups in a date range as a DataSet,
 * naming the returned tables by position as ProductAvailableSlots and then BookingSheetSlots.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Data
{
    internal class OpeningTimes: BaseDataObject
    {
        public DataSet GetOpeningTimes(string[] resourceIds, string[] resourceGroupIds, DateTime fromDate, DateTime toDate)
        {
            ResetParameters();
            // The ids are sent as one comma-separated string of up to 4000 characters. A null
            // array makes string.Join throw here, before the query runs.
            SetInputParameter("@ResourceIds", SqlDbType.NVarChar, 4000, string.Join(",", resourceIds));
            SetInputParameter("@ResourceGroupIds", SqlDbType.NVarChar, 4000, string.Join(",", resourceGroupIds));
            SetInputParameter("@FromDateTime", SqlDbType.DateTime, fromDate);
            SetInputParameter("@ToDateTime", SqlDbType.DateTime, toDate);

            List<string> tableNames =  new List<string>()
                            {
                                ResultTableNames.ProductAvailableSlots.ToString(),ResultTableNames.BookingSheetSlots.ToString()
                            };

            DataSet dataSet = new DataSet();
            try
            {
                dataSet = ExecuteDataSet("GCUSP_GetOpeningTimes");
                // Tables are named by position, so a third result table would index past
                // tableNames and surface as an AppException.
                for (int j = 0; j < dataSet.Tables.Count; j++)
                {
                    dataSet.Tables[j].TableName = tableNames[j];
                }
            }
            catch (Exception ex)
            {
                // The new AppException carries ex.Message and ex.InnerException, not ex itself.
                throw new AppException(ex.Message, ex.InnerException);
            }
            return dataSet;
        }
    }
}
