/*
 * Reads and writes price level data through stored procedures on the connection that
 * BaseDataObject sets up. Each result row becomes a PriceLevelsInfo, PriceLevelsInfoOverride or
 * PriceLevelsByProductId object. Every database method starts with ResetParameters, then sets its
 * own inputs, runs the procedure and walks the forward-only SqlDataReader row by row. The override
 * and by-product queries close their reader in a finally block, while the two all-price-level
 * queries close it after the loop. The default price level lookups go through
 * SystemConfigurations, and HasColumn lets GetAllPriceLevels read columns the result set may not
 * contain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.HelperClasses;
using ExtensionMethods = MeldaRen.Core.Utilities.ExtensionMethods;
using MeldaRen.Core.Data.BaseObjects;
using IDataRecord = System.Data.IDataRecord;
using StringComparison = System.StringComparison;


namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Implements IPriceLevels on top of BaseDataObject. Parameters are built up on the instance
    /// between ResetParameters and the execute call, so each method's steps must run in that order.
    /// </summary>
    public class DbPriceLevels : BaseDataObject, IPriceLevels
    {
        /// <summary>
        /// Leaves all connection settings to BaseDataObject's parameterless constructor.
        /// </summary>
        public DbPriceLevels()
        {
        }

        /// <summary>
        /// Passes the database, server, credentials, trusted-security flag and application name
        /// straight to BaseDataObject.
        /// </summary>
        public DbPriceLevels(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
           
        }

        /// <summary>
        /// Gets the price level overrides.
        /// </summary>
        /// <returns></returns>
        public List<PriceLevelsInfoOverride> GetPriceLevelOverrides(string SiteID = null)
        {
            List<PriceLevelsInfoOverride> PriceLevelsInfoOverride = new List<PriceLevelsInfoOverride>();

            SqlDataReader sqlDataReader = null;
            ResetParameters();

            // A null or empty SiteID adds no @SiteID at all, so the procedure is called without
            // that parameter rather than with an empty value.
            if(!String.IsNullOrEmpty(SiteID))
            {
                SetInputParameter("@SiteID", SqlDbType.VarChar, SiteID);                        
            }
           
            try
            {
                // The reader is assigned inside try, so if ExecuteStoredProc throws, the finally
                // block sees null and skips Close.
                sqlDataReader = ExecuteStoredProc("GCUSP_GetPriceLevelDescriptionsOverride");


                while (sqlDataReader.Read())
                {
                    var priceLevelInfoOverride = new PriceLevelsInfoOverride();

                    // Convert.ToString turns a DBNull column into "", so a missing description
                    // arrives as an empty string rather than null.
                    priceLevelInfoOverride.ID = Convert.ToString(sqlDataReader["PriceLevelID"]);
                    priceLevelInfoOverride.SiteID = Convert.ToString(sqlDataReader["SiteID"]);
                    priceLevelInfoOverride.DescriptionOverride = Convert.ToString(sqlDataReader["PriceLevelDescription"]);

                    PriceLevelsInfoOverride.Add(priceLevelInfoOverride);
                }

                // An empty result gives an empty list, and the finally block still closes the
                // reader after the return value is taken.
                return PriceLevelsInfoOverride;
            }
            finally
            {
                if (sqlDataReader != null)
                {
                    sqlDataReader.Close();
                }
            }
        }

        public List<PriceLevelsInfo> GetAllArchivablePriceLevels()

        {
            ResetParameters();
            SqlDataReader sqlDataReader = ExecuteStoredProc("MC_GetArchivablePriceLevels");
            List<PriceLevelsInfo> priceLevelsList = new List<PriceLevelsInfo>();

            while (sqlDataReader.Read())
            {
                PriceLevelsInfo priceLevelsInfo = new PriceLevelsInfo();

                // Every column here goes through Convert.ToInt32 or Convert.ToString with no
                // DBNull check, so a DBNull in an age or indicator column throws
                // InvalidCastException.
                priceLevelsInfo.AgeRangeEnd = Convert.ToInt32(sqlDataReader["AgeRangeEnd"]);
                priceLevelsInfo.AgeRangeStart = Convert.ToInt32(sqlDataReader["AgeRangeStart"]);
                priceLevelsInfo.ConnectNonMembersInd = Convert.ToInt32(sqlDataReader["ConnectNonMembersInd"]);
                priceLevelsInfo.Description = Convert.ToString(sqlDataReader["Description"]);
                priceLevelsInfo.ForceBookingPaymentInd = Convert.ToInt32(sqlDataReader["ForceBookingPaymentInd"]);
                priceLevelsInfo.ID = Convert.ToString(sqlDataReader["ID"]);
                priceLevelsInfo.MembersInd = Convert.ToInt32(sqlDataReader["MembersInd"]);

                priceLevelsList.Add(priceLevelsInfo);
            }

            sqlDataReader.Close();

            return priceLevelsList;
        }

    

        /// <summary>
        /// Adds and updates the Price Level Override for facility with the new Description
        /// </summary>
        /// <param name="SiteID"></param>
        /// <param name="PriceLevel"></param>
        /// <param name="Description"></param>
        /// <returns>True/False</returns>
        public bool SetPriceLevelOverride(string SiteID, string PriceLevel, string Description)
        {
            ResetParameters();
            SetInputParameter("@SiteID", SqlDbType.VarChar, SiteID);
            SetInputParameter("@PriceLevelID", SqlDbType.VarChar, PriceLevel);
            // A null Description becomes "", so the procedure always receives a string for
            // @Description.
            Description = Description ?? "";
            SetInputParameter("@Description", SqlDbType.VarChar, Description);
            SqlDataReader sqlDataReader = null;

            try
            {
                int outReturnValue = -1;
                // Success is judged only by comparing the ReturnValue that ExecuteStoredProc
                // returns with ReturnValue.Success.
                var paramReturn = ExecuteStoredProc("GCUSP_SetPriceLevelDescriptionOverride", ref outReturnValue);
                return (paramReturn == ReturnValue.Success);
            }
            catch
            {
                // Any exception from the call is caught, so callers see false both for a
                // non-success return and for a thrown error.
                return false;
            }
            finally
            {
                if (sqlDataReader != null)
                {
                    sqlDataReader.Close();
                }
            }
        }


        /// <summary>
        /// Gets all price levels
        /// </summary>
        /// <returns></returns>
        public List<PriceLevelsInfo> GetAllPriceLevels()
        {
            ResetParameters();
            SqlDataReader sqlDataReader = ExecuteStoredProc("GCUSP_GetAllPriceLevel");
            List<PriceLevelsInfo> priceLevelsList = new List<PriceLevelsInfo>();


            while (sqlDataReader.Read())
            {
                PriceLevelsInfo priceLevelsInfo = new PriceLevelsInfo();


                priceLevelsInfo.Description = Convert.ToString(sqlDataReader["Description"]);
                priceLevelsInfo.ID = Convert.ToString(sqlDataReader["ID"]);
                priceLevelsInfo.AgeRangeEnd = Convert.ToInt32(sqlDataReader["AgeRangeEnd"]);
                priceLevelsInfo.AgeRangeStart = Convert.ToInt32(sqlDataReader["AgeRangeStart"]);


                // BackColor and ForeColor are optional. On DBNull the property keeps whatever
                // PriceLevelsInfo starts with; otherwise the int value is passed to
                // ColorHelper.ColorHexConverter.
                if (sqlDataReader["BackColor"] != DBNull.Value)
                {
                    priceLevelsInfo.BackColor = ColorHelper.ColorHexConverter(Convert.ToInt32(sqlDataReader["BackColor"]));
                }

                if (sqlDataReader["ForeColor"] != DBNull.Value)
                {
                    priceLevelsInfo.ForeColor = ColorHelper.ColorHexConverter(Convert.ToInt32(sqlDataReader["ForeColor"]));
                }

                // Convert.ToString maps a DBNull InfringementPriceLevelID to an empty string.
                priceLevelsInfo.InfringementPriceLevelID = Convert.ToString(sqlDataReader["InfringementPriceLevelID"]);

                // These three indicator columns are read only when the result set contains them,
                // checked with HasColumn on every row. A present but DBNull value becomes 0, and a
                // missing column leaves the property unset.
                if (DbPriceLevels.HasColumn(sqlDataReader, "MembersInd"))
                {
                    priceLevelsInfo.MembersInd = sqlDataReader["MembersInd"] != DBNull.Value
                        ? Convert.ToInt32(sqlDataReader["MembersInd"])
                        : 0;
                }

                if (DbPriceLevels.HasColumn(sqlDataReader, "NonMembersInd"))
                {
                    priceLevelsInfo.NonMembersInd = sqlDataReader["NonMembersInd"] != DBNull.Value
                       ? Convert.ToInt32(sqlDataReader["NonMembersInd"])
                       : 0;
                }

                if (DbPriceLevels.HasColumn(sqlDataReader, "ForceBookingPaymentInd"))
                {
                    priceLevelsInfo.ForceBookingPaymentInd = sqlDataReader["ForceBookingPaymentInd"] != DBNull.Value
                       ? Convert.ToInt32(sqlDataReader["ForceBookingPaymentInd"])
                       : 0;
                }


                priceLevelsList.Add(priceLevelsInfo);
            }

            sqlDataReader.Close();


            return priceLevelsList;
        }


        public List<PriceLevelsByProductId> GetAllPriceLevelsByProductId(string productId, string timeBandId, string siteID = null)
        {
            List<PriceLevelsByProductId> priceLevelList = new List<PriceLevelsByProductId>();
            ResetParameters();
            SetInputParameter("@ProductId", System.Data.SqlDbType.VarChar, productId);
            SetInputParameter("@TimeBandId", System.Data.SqlDbType.VarChar, timeBandId);

            if (!String.IsNullOrEmpty(siteID))
            {
                SetInputParameter("@SiteID", System.Data.SqlDbType.VarChar, siteID);
            }


            SqlDataReader sqlDataReader = null;

            try
            {
                sqlDataReader = ExecuteStoredProc("GCUSP_GETALLPRICELEVELSBYPRODUCTID");


                while (sqlDataReader.Read())
                {
                    var priceLevelInfo = new PriceLevelsByProductId();

                    priceLevelInfo.PriceLevelID = Convert.ToString(sqlDataReader["PriceLevelID"]);
                    // Price, PriceChange and PriceChangeDate have no DBNull guard, so a null there
                    // throws InvalidCastException, after which the finally block closes the
                    // reader.
                    priceLevelInfo.Price = Convert.ToDouble(sqlDataReader["Price"]);
                    priceLevelInfo.PriceChange = Convert.ToDouble(sqlDataReader["PriceChange"]);
                    priceLevelInfo.PriceChangeDate = Convert.ToDateTime(sqlDataReader["PriceChangeDate"]);
                    priceLevelInfo.Description = Convert.ToString(sqlDataReader["Description"]);
                    priceLevelInfo.NonMembersInd = Convert.ToInt32(sqlDataReader["NonMembersInd"]);

                    priceLevelList.Add(priceLevelInfo);
                }

                return priceLevelList;
            }
            finally
            {
                if (sqlDataReader != null)
                {
                    sqlDataReader.Close();
                }
            }
        }




        /// <summary>
        /// Gets the default price level id.
        /// </summary>
        /// <param name="siteId">The site id.</param>
        /// <returns></returns>
        public string GetDefaultPriceLevelId(string siteId)
        {
            
            // A new SystemConfigurations is created on each call, and the DefaultPriceLevel value
            // for siteId is returned exactly as GetConfigurationValue gives it.
            SystemConfigurations sysconfig = new SystemConfigurations();
            string defaultPriceLevelId = sysconfig.GetConfigurationValue("DefaultPriceLevel", siteId);

            return defaultPriceLevelId;
        }

        public string GetWebdefaultpricelevel(string siteId)
        {

            // Same lookup as GetDefaultPriceLevelId, but for the WebDefaultPriceLevel key.
            SystemConfigurations sysconfig = new SystemConfigurations();
            string defaultPriceLevelId = sysconfig.GetConfigurationValue("WebDefaultPriceLevel", siteId);

            return defaultPriceLevelId;
        }


        /// <summary>
        /// Scans the field names in order and returns true on the first match, using
        /// InvariantCultureIgnoreCase, so "membersind" matches a column named MembersInd. A record
        /// with FieldCount 0 returns false.
        /// </summary>
        public static bool HasColumn(IDataRecord dr, string columnName)
        {
            for (int i = 0; i < dr.FieldCount; i++)
            {
                if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
