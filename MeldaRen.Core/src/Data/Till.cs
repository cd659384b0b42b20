/*
 * Manages POS tills: it reads tills, their detail rows, item types and recent colour pairs through
 * stored procedures, and saves or deletes tills while writing an event log entry for each change.
 * Save writes the till row and its full set of detail rows in one SQL transaction, replacing the
 * old details, and logs only after the commit. Private mapper methods turn each SqlDataReader row
 * into a transport object, and optional columns are guarded with ColumnExists. The list methods
 * then keep only tills or item types of the requested TillType, with EPOS as the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data
{
    internal class Till : BaseDataObject, ITillData, IBaseDataObject
    {
        /// <summary>
        /// These constants are result-set column names used by the mapper methods. Some share a
        /// column: TillItemTypeDescription and Description both name "Description", and
        /// TillItemDesc and ItemDescription both name "ItemDescription".
        /// </summary>
        public const string ID = "ID";
        public const string NAME = "NAME";
        public const string FieldStatus = "FieldStatus";
        public const string Description = "Description";
        public const string DeviceTypeId = "DeviceTypeId";
        public const string DeviceTypeName = "DeviceType";
        public const string SiteGroupName = "SiteGroup";
        public const string SiteGroupId = "SiteGroupId";
        public const string IsSystem = "IsSystem";
        public const string IsDeleted = "IsDeleted";
        public const string TypeInd = "TypeInd";
        public const string BackColor = "BackColor";
        public const string TextColor = "TextColor";
        public const string ItemName = "ItemName";
        public const string ItemDescription = "ItemDescription";
        public const string WidgetDescription = "WidgetDescription";
        public const string WidgetName = "WidgetName";
        public const string PresentationDescription = "PresentationDescription";
        public const string PresentationName = "PresentationName";
        public const string TillId = "TillId";
        public const string Col = "Col";
        public const string Row = "Row";
        public const string ColSize = "ColSize";
        public const string RowSize = "RowSize";
        public const string ValueId = "ValueId";
        public const string IsLookup = "IsLookup";
        public const string WidgetType = "WidgetType";
        public const string PresentationType = "PresentationType";
        public const string TillItemTypeName = "TillItemTypeName";
        public const string TillItemTypeDescription = "Description";
        public const string PresentationTypeId = "PresentationTypeId";
        public const string WidgetTypeId = "WidgetTypeId";
        public const string TillItemDesc = "ItemDescription";
        private const string IsColorable = "IsColorable";
        private const string IsMandatory = "IsMandatory";
        private const string DisplayOrder = "DisplayOrder";
        private const string IsMultiTabbed = "IsMultiTabbed";
        /// <summary>
        /// Writes the audit entries for Save and Delete. Only the constructors assign it.
        /// </summary>
        private EventLog _eventLogger;
        private const string IsItem = "IsItem";


        public Till()
            : base(DatabasePrefix.System)
        {
            _eventLogger = new EventLog();
        }

        public Till(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {
            // The log object gets the same server and credentials but a database name with
            // "System" replaced by "Members", so "ClubSystem" becomes "ClubMembers". Replace
            // changes every occurrence, and a name without "System" is used unchanged.
            _eventLogger = new EventLog(dbName.Replace("System", "Members"), serverName, userId, password, useTrustedSecurity, applicationName);
        }

        /// <summary>
        /// Compares names case-insensitively by lowering both sides, and doubles each single quote
        /// for the SQL literal, so "Bar's Till" becomes 'bar''s till'. Any matching row means true.
        /// </summary>
        public bool IsTillAlreadyExist(string tillName)
        {
            SqlDataReader dataReader = ExecuteCommand(string.Format("select top 1 ID from [dbo].POS_Till where Lower(Name) = '{0}' "
                                                                  , tillName.ToLower().Replace("'", "''")));
            bool exists = dataReader.Read();
            dataReader.Close();
            return exists;
        }

        /// <summary>
        /// True when the procedure returns at least one row for the till, site and device type; the
        /// row contents are not read.
        /// </summary>
        public bool IsTillFromCurrentSiteGroupID(int tillId, string siteId, string deviceType)
        {
            ResetParameters();
            SetInputParameter("@TillID", System.Data.SqlDbType.Int, tillId);
            SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, siteId);
            SetInputParameter("@DeviceType", System.Data.SqlDbType.NVarChar, deviceType);
            var tillData = ExecuteDataTable("GCUSP_IsTillFromCurrentSiteGroupID", System.Data.CommandType.StoredProcedure);
            return tillData.Rows != null && tillData.Rows.Count > 0;
        }

        /// <summary>
        /// Saves the till and replaces its details in one transaction, then logs Update when
        /// till.Id is positive and Create otherwise. The return value is the log result, or false
        /// after any exception, which also triggers the rollback.
        /// </summary>
        public bool Save(Transport.Till till, List<TillDetail> tillDetails, string siteId, string userId, int pcId)
        {
            var associateChange = true;
            StartTransaction();
            try
            {
                SaveTillMain(till);
                // Details are keyed by till name rather than id, and they are written after
                // SaveTillMain inside the same transaction.
                SaveTillDetails(till.Name, tillDetails);
                // The commit comes before logging, so if the log writer returns false the till
                // stays saved while Save returns false.
                CommitSqlTransaction();
                // Update entries describe the till as "Id-Description", such as "12-Front bar".
                // Create entries, chosen when Id is 0 or less, use the description alone.
                if (till.Id > 0)
                    associateChange = _eventLogger.WriteEventLog(siteId, (int)EventLogAction.Update, userId, pcId, 0, 0,
                                                      string.Format("{0}-{1}", till.Id, till.Description), "POS_TILL",
                                                      string.Empty, string.Empty, string.Empty);
                else
                    associateChange = _eventLogger.WriteEventLog(siteId, (int)EventLogAction.Create, userId, pcId, 0, 0,
                                                      till.Description, "POS_TILL",
                                                      string.Empty, string.Empty, string.Empty);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in Till.Save", ex);
                associateChange = false;
                RollbackSqlTransaction();
            }
            return associateChange;
        }

        /// <summary>
        /// Reads the till before deleting it so its description can still go into the log entry;
        /// when no till is found, the entry text is the id followed by a dash. The delete runs
        /// outside any transaction, and the event log result is returned.
        /// </summary>
        public bool Delete(int tillId, string siteId, string userId, int pcId)
        {
            var associateChange = true;
            var till = GetTill(tillId);
            DeleteTill(tillId);
            associateChange = _eventLogger.WriteEventLog(siteId, (int)EventLogAction.Delete, userId, pcId, 0, 0,
                                                   string.Format("{0}-{1}", tillId, till != null ? till.Description : string.Empty), "POS_TILL",
                                                   string.Empty, string.Empty, string.Empty);
            return associateChange;
        }

        public List<TillDetail> GetTillDetail(int tillId, string tillName)
        {
            ResetParameters();
            SetInputParameter("@TillID", System.Data.SqlDbType.Int, 4, tillId);
            if (!string.IsNullOrEmpty(tillName))
                SetInputParameter("@TillName", System.Data.SqlDbType.NVarChar, 35, tillName);
            SqlDataReader tillData = ExecuteStoredProc("GCUSP_GetTillsDetail");
            List<TillDetail> tillList = new List<TillDetail>();
            while (tillData.Read())
            {
                tillList.Add(ReadDataReader(tillData));
            }
            tillData.Close();
            return tillList;
        }

        public List<Transport.Till> GetTills(string siteId, int deviceTypeId)
        {
            return GetTills(siteId, deviceTypeId, TillType.EPOS);
        }

        /// <summary>
        /// Maps deviceTypeId 1 to "Desktop", 2 to "Tablet", and any other value, including 0, to
        /// "Phone". Rows whose TypeInd differs from tillType are dropped here after being read.
        /// </summary>
        public List<Transport.Till> GetTills(string siteId, int deviceTypeId, TillType tillType)
        {
            ResetParameters();
            SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, siteId);
            SetInputParameter("@DeviceType", System.Data.SqlDbType.NVarChar, 35, deviceTypeId == 1 ? "Desktop" : deviceTypeId == 2 ? "Tablet" : "Phone");
            SqlDataReader tillData = ExecuteStoredProc("GCUSP_GetTills");
            List<Transport.Till> tillList = new List<Transport.Till>();
            while (tillData.Read())
            {
                Transport.Till till = ReadDataReaderForTill(tillData);
                if (till.TypeInd == tillType)
                    tillList.Add(till);
            }
            tillData.Close();
            return tillList;
        }

        public List<Transport.Till> FilterTills(string siteGroupId, string deviceTypeName, string description)
        {
            return FilterTills (siteGroupId, deviceTypeName, description, TillType.EPOS);
        }

        /// <summary>
        /// Each filter is sent only when it is non-empty, so passing null or empty for all three
        /// sends no parameters. The TillType filter is applied in memory, as in GetTills.
        /// </summary>
        public List<Transport.Till> FilterTills(string siteGroupId, string deviceTypeName, string description, TillType tillType)
        {
            ResetParameters();
            if (!string.IsNullOrEmpty(siteGroupId))
                SetInputParameter("@SiteGroupID", System.Data.SqlDbType.NVarChar, 15, siteGroupId);
            if (!string.IsNullOrEmpty(deviceTypeName))
                SetInputParameter("@DeviceTypeName", System.Data.SqlDbType.NVarChar, 25, deviceTypeName);
            if (!string.IsNullOrEmpty(description))
                SetInputParameter("@Description", System.Data.SqlDbType.NVarChar, 100, description);
            var tillData = ExecuteStoredProc("GCUSP_FilterTills");
            var tillList = new List<Transport.Till>();
            while (tillData.Read())
            {
                Transport.Till till = ReadDataReaderForTill(tillData);
                if (till.TypeInd == tillType)
                    tillList.Add(till);
            }
            tillData.Close();
            return tillList;
        }

        /// <summary>
        /// Returns one background and text colour pair per row, in procedure order, with no type
        /// filtering.
        /// </summary>
        public List<TillColorCombo> GetRecentColorCombo()
        {
            ResetParameters();
            var tillData = ExecuteStoredProc("GCUSP_GETCOLORCOMBO_POS_TILLDETAILS");
            var tillList = new List<TillColorCombo>();
            while (tillData.Read())
            {
                var till = ReadDataReaderForColorCombo(tillData);
                tillList.Add(till);
            }
            tillData.Close();
            return tillList;
        }

        public List<TillItemType> GetTillItemTypes()
        {
            return GetTillItemTypes(TillType.EPOS);
        }

        /// <summary>
        /// Every item type is read, and those whose TypeInd differs from tillType are discarded. A
        /// result set without a TypeInd column leaves TypeInd at its default, which is kept only
        /// when it equals tillType.
        /// </summary>
        public List<TillItemType> GetTillItemTypes(TillType tillType)
        {
            ResetParameters();
            SqlDataReader tillData = ExecuteStoredProc("GCUSP_GetTillItemTypes");
            List<TillItemType> tillItemTypeList = new List<TillItemType>();
            while (tillData.Read())
            {
                TillItemType tillItemType = ReadDataReaderForTillItemType (tillData);
                if (tillItemType.TypeInd == tillType)
                    tillItemTypeList.Add(tillItemType);
            }
            tillData.Close();
            return tillItemTypeList;
        }

        /// <summary>
        /// Reuses GCUSP_GetTills with an empty site and device type plus the till id. The loop
        /// keeps the last row read, and null is returned when there are no rows.
        /// </summary>
        public Transport.Till GetTill(int tillId)
        {
            ResetParameters();
            SetInputParameter("@SiteID", System.Data.SqlDbType.NVarChar, 15, string.Empty);
            SetInputParameter("@DeviceType", System.Data.SqlDbType.NVarChar, 35, string.Empty);
            SetInputParameter("@TillId", System.Data.SqlDbType.Int, 4, tillId);
            SqlDataReader tillData = ExecuteStoredProc("GCUSP_GetTills");
            Transport.Till till = null;
            while (tillData.Read())
            {
                till = ReadDataReaderForTill(tillData);
            }
            tillData.Close();
            return till;
        }

        /// <summary>
        /// Maps a detail row. NULL widget and presentation type names become "", NULL widget,
        /// presentation and display order ids become null, and a NULL item description becomes
        /// string.Empty. The int and bool columns read without such checks throw on NULL.
        /// </summary>
        private static TillDetail ReadDataReader(SqlDataReader dr)
        {

            TillDetail td = new TillDetail
            {
                TillItemTypeName = Convert.ToString(dr[TillItemTypeName]),
                TillItemTypeDescription = Convert.ToString(dr[TillItemTypeDescription]),
                Col = Convert.ToInt32(dr[Col]),
                Row = Convert.ToInt32(dr[Row]),
                ColSize = Convert.ToInt32(dr[ColSize]),
                RowSize = Convert.ToInt32(dr[RowSize]),
                ValueId = Convert.ToString(dr[ValueId]),
                WidgetType = dr[WidgetType] != DBNull.Value ? Convert.ToString(dr[WidgetType]) : "",
                PresentationType = dr[PresentationType] != DBNull.Value ? Convert.ToString(dr[PresentationType]) : "",
                
            };
            // The (int?) cast gives both branches of the conditional the same nullable type, so a
            // NULL id comes back as null instead of 0.
            td.WidgetTypeId = dr[WidgetTypeId] != DBNull.Value ? (int?)Convert.ToInt32(dr[WidgetTypeId]) : null;
            td.PresentationTypeId = dr[PresentationTypeId] != DBNull.Value ? (int?)Convert.ToInt32(dr[PresentationTypeId]) : null;
            td.IsLookup = Convert.ToBoolean(dr[IsLookup]);
            td.ItemDesc = dr[TillItemDesc] != DBNull.Value ? dr[TillItemDesc].ToString() : string.Empty;
            td.IsItem = Convert.ToBoolean(dr[IsItem]);
            td.BackColor = Convert.ToString(dr[BackColor]);
            td.TextColor = Convert.ToString(dr[TextColor]);
            td.IsColorable = Convert.ToBoolean(dr[IsColorable]);
            td.DisplayOrder = dr[DisplayOrder] != DBNull.Value ? (int?)Convert.ToInt32(dr[DisplayOrder]) : null;
            td.isMultiTabbed = Convert.ToBoolean(dr[IsMultiTabbed]);            
            td.IsMandatory = Convert.ToBoolean(dr[IsMandatory]);
            return td;
        }

        /// <summary>
        /// Id, Name and Description are always read; every other column is read only when
        /// ColumnExists reports it for this reader. That lets the same mapper serve both GetTills
        /// and FilterTills.
        /// </summary>
        private Transport.Till ReadDataReaderForTill(SqlDataReader dr)
        {
            var tillmodel = new Transport.Till
            {
                Description = Convert.ToString(dr["Description"]),
                Id = Convert.ToInt32(dr[ID]),
                Name = Convert.ToString(dr[NAME])
            };

            if (ColumnExists(DeviceTypeId, dr))
            {
                tillmodel.DeviceTypeId = Convert.ToInt32(dr[DeviceTypeId]);
            }
            if (ColumnExists(DeviceTypeName, dr))
            {
                tillmodel.DeviceTypeName = Convert.ToString(dr[DeviceTypeName]);
            }

            if (ColumnExists(SiteGroupName, dr))
            {
                tillmodel.SiteGroup = Convert.ToString(dr[SiteGroupName]);
            }

            if (ColumnExists(SiteGroupId, dr))
            {
                tillmodel.SiteGroupId = Convert.ToString(dr[SiteGroupId]);
            }

            if (ColumnExists(IsSystem, dr))
            {
                tillmodel.IsSystem = Convert.ToBoolean(dr[IsSystem]);
            }

            // When the column is present, a NULL IsDeleted is read as false.
            if (ColumnExists(IsDeleted, dr))
            {
                if (dr[IsDeleted] != DBNull.Value)
                    tillmodel.IsDeleted = Convert.ToBoolean(dr[IsDeleted]);
                else
                    tillmodel.IsDeleted = false;
            }

            if (ColumnExists(TypeInd, dr))
            {
                // TypeInd is read as a short and cast to TillType; the cast succeeds even for a
                // number with no named member.
                tillmodel.TypeInd = (TillType)Convert.ToInt16(dr[TypeInd]);
            }

            return tillmodel;
        }

        private TillColorCombo ReadDataReaderForColorCombo(SqlDataReader dr)
        {
            var tillmodel = new TillColorCombo
            {
                BackColor = Convert.ToString(dr[BackColor]),
                TextColor = Convert.ToString(dr[TextColor])
            };
            return tillmodel;
        }

        /// <summary>
        /// Names and flags are read unconditionally. WidgetName and PresentationName are copied
        /// only when ColumnExists reports them, and Convert.ToString turns a DBNull into an empty
        /// string.
        /// </summary>
        private TillItemType ReadDataReaderForTillItemType(SqlDataReader dr)
        {
            var tillmodel = new TillItemType
            {
                TillItemTypeId = Convert.ToInt32(dr[ID]),
                TillItemTypeName = Convert.ToString(dr[ItemName]),
                TillItemTypeDescription = Convert.ToString(dr[ItemDescription]),
                IsLookup = Convert.ToBoolean(dr[IsLookup]),
                IsItem = Convert.ToBoolean(dr[IsItem]),
                IsColorable = Convert.ToBoolean(dr[IsColorable]),
                IsMandatory = Convert.ToBoolean(dr[IsMandatory])
            };

            if (ColumnExists(WidgetName, dr))
            {
                tillmodel.WidgetType = dr[WidgetName] != null ? (Convert.ToString(dr[WidgetName])) : string.Empty;
            }

            if (ColumnExists(PresentationName, dr))
            {
                tillmodel.PresentationType = dr[PresentationName] != null ? (Convert.ToString(dr[PresentationName])) : string.Empty;
            }

            if (ColumnExists(TypeInd, dr))
            {
                tillmodel.TypeInd = (TillType)Convert.ToInt16(dr[TypeInd]);
            }

            return tillmodel;
        }
        /// <summary>
        /// Sends the till's name, site group, description, device type name and type as an integer,
        /// without the id. Within Save it runs inside the open transaction.
        /// </summary>
        private void SaveTillMain(Transport.Till till)
        {
            ResetParameters();
            SetInputParameter("@Name", System.Data.SqlDbType.NVarChar, 50, till.Name);
            SetInputParameter("@SiteGroupId", System.Data.SqlDbType.NVarChar, 15, till.SiteGroup);
            SetInputParameter("@Description", System.Data.SqlDbType.NVarChar, 100, till.Description);
            SetInputParameter("@DeviceTypeName", System.Data.SqlDbType.NVarChar, 50, till.DeviceTypeName);
            SetInputParameter("@TypeInd", System.Data.SqlDbType.Int, (int)till.TypeInd);
            ExecuteNonQuery("GCUSP_InsertUpdatePOS_TILL");
        }

        /// <summary>
        /// The procedure runs through a reader that is closed at once without reading any rows.
        /// </summary>
        private void DeleteTill(int tillId)
        {
            ResetParameters();
            SetInputParameter("@TillId", System.Data.SqlDbType.Int, 4, tillId);
            SqlDataReader tillData = ExecuteStoredProc("GCUSP_DeletePOS_TILL");
            tillData.Close();
        }

        /// <summary>
        /// Deletes every existing detail for the till name, then inserts each given detail, so the
        /// stored set ends up matching tillDetails. An empty list leaves the till with no details.
        /// Within Save, both steps share the transaction, so an exception midway is followed by the
        /// rollback.
        /// </summary>
        private void SaveTillDetails(string tillName, List<TillDetail> tillDetails)
        {
            ResetParameters();
            SetInputParameter("@Name", System.Data.SqlDbType.NVarChar, 50, tillName);
            ExecuteNonQuery("GCUSP_DeletePOS_TillDetailsForPOSTill");
            foreach (TillDetail tillDetail in tillDetails)
            {
                ResetParameters();
                SetInputParameter("@TillName", System.Data.SqlDbType.NVarChar, 50, tillName);
                SetInputParameter("@TillItemTypeName", System.Data.SqlDbType.NVarChar, 50,
                                  tillDetail.TillItemTypeName);
                SetInputParameter("@ColSize", System.Data.SqlDbType.Int, 4, tillDetail.ColSize);
                SetInputParameter("@RowSize", System.Data.SqlDbType.Int, 4, tillDetail.RowSize);
                SetInputParameter("@Col", System.Data.SqlDbType.Int, 4, tillDetail.Col);
                SetInputParameter("@Row", System.Data.SqlDbType.Int, 4, tillDetail.Row);
                // A size of -1 is the SqlClient convention for NVARCHAR(MAX), so ValueId is given
                // no length limit here.
                SetInputParameter("@ValueId", System.Data.SqlDbType.NVarChar, -1, tillDetail.ValueId);
                SetInputParameter("@TextColor", System.Data.SqlDbType.NVarChar, 9, tillDetail.TextColor);
                SetInputParameter("@BackColor", System.Data.SqlDbType.NVarChar, 9, tillDetail.BackColor);
                ExecuteNonQuery("GCUSP_InsertUpdatePOS_TillDetail");
            }
        }
    }
}
