/*
 * Reads status rows from stored procedures into lists of StatusesInfo, one object per row. Each
 * method opens a reader, copies columns by name, closes the reader and returns the list, so an
 * empty result set gives an empty list. The full status read also carries four indicator bytes and
 * optional colours. The read by status group returns only id, description and colours. The
 * parameterless GetAllStatuses forwards null, which leaves the search filter unset.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Data.BaseObjects;
using System.Collections.Generic;
using System.Linq;
namespace MeldaRen.Core.Data
{
    public class DBStatuses : BaseDataObject 
    {
        public List<StatusesInfo> GetAllExpiredStatuses()
        {
            List<StatusesInfo> retVal = new List<StatusesInfo>();
            // No parameters are set here, and each row gives only ID and Description; the
            // indicator and colour properties keep their defaults.
            SqlDataReader dataReader = this.ExecuteStoredProc("MC_GetAllExpiredStatus");
            while (dataReader.Read())
            {
                StatusesInfo statusesInfo = new StatusesInfo();
                statusesInfo.Id = dataReader["ID"].ToString();
                statusesInfo.Description = dataReader["Description"].ToString();
                retVal.Add(statusesInfo);
            }
            dataReader.Close();
            return retVal;
        }
        public List<StatusesInfo> GetAllStatuses()
        {
            return GetAllStatuses(null);
        }
        public List<StatusesInfo> GetAllStatuses(string SearchText)
        {
            this.ResetParameters();
            // Null or empty search text adds no @SearchText parameter at all, so the procedure
            // runs with whatever default it defines for it.
            if(!string.IsNullOrEmpty(SearchText)) this.SetInputParameter("@SearchText", SqlDbType.NVarChar, SearchText);
            
            List<StatusesInfo> retVal = new List<StatusesInfo>();
            SqlDataReader dataReader = this.ExecuteStoredProc("GCUSP_GetStatusList");
            while (dataReader.Read())
            {
                StatusesInfo statusesInfo = new StatusesInfo()
                {
                    Id = dataReader["ID"].ToString(),
                    Description = dataReader["Description"].ToString(),
                    CollectInvoicesInd = Convert.ToByte(dataReader["CollectInvoicesInd"] == DBNull.Value ? 0 : dataReader["CollectInvoicesInd"]),
                    ExpiredInd =  Convert.ToByte(dataReader["ExpiredInd"] == DBNull.Value ? 0 : dataReader["ExpiredInd"]),
                    ProspectInd = Convert.ToByte(dataReader["ProspectInd"] == DBNull.Value ? 0 : dataReader["ProspectInd"]),
                    FreezeSubInd = Convert.ToByte(dataReader["FreezeSubInd"] == DBNull.Value ? 0 : dataReader["FreezeSubInd"])
                };

                // Colours are optional. A NULL colour column leaves the hex property at its
                // default. A present value is read as an int and passed through
                // ColorHelper.ColorHexConverter.
                if (dataReader["BackColor"] != DBNull.Value)
                {
                    statusesInfo.BackColorHex = ColorHelper.ColorHexConverter(Convert.ToInt32(dataReader["BackColor"]));
                }
                if (dataReader["ForeColor"] != DBNull.Value)
                {
                    statusesInfo.ForeColorHex = ColorHelper.ColorHexConverter(Convert.ToInt32(dataReader["ForeColor"]));
                }


                retVal.Add(statusesInfo); 
            }
            dataReader.Close();
            return retVal;
        }
        public List<StatusesInfo> GetStatusByStatusGroups(List<string> statusGroups)
        {
            this.ResetParameters();
            List<StatusesInfo> retVal = new List<StatusesInfo>();
            // The group ids travel as one comma-joined string, so ["A","B"] becomes "A,B". An
            // empty list sends an empty string, and a null list throws before the procedure runs.
            this.SetInputParameter("@StatusGroupIds", SqlDbType.NVarChar,string.Join(",", statusGroups.ToArray()));
            SqlDataReader dataReader = this.ExecuteStoredProc(@"GCUSP_GetStatusByStatusGroups");
            while (dataReader.Read())
            {
                StatusesInfo statusInfo = new StatusesInfo()
                {
                    Id = dataReader["StatusId"].ToString(),
                    Description = dataReader["StatusDescription"].ToString(),
                    BackColorHex = dataReader["BackColor"] != DBNull.Value ? ColorHelper.ColorHexConverter(Convert.ToInt32(dataReader["BackColor"])) : string.Empty,
                    ForeColorHex = dataReader["ForeColor"] != DBNull.Value ? ColorHelper.ColorHexConverter(Convert.ToInt32(dataReader["ForeColor"])) : string.Empty
                };
                retVal.Add(statusInfo);
            }
            dataReader.Close();
            return retVal;
        }
    }
}
