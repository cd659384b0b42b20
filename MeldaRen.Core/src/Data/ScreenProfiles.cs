/*
 * Reads screen-profile configuration from the database into transport objects. Profile fields with
 * their sections are fetched by profile ID through stored procedures and mapped row by row by two
 * private readers; the second reader also picks up nullable user-field columns. Profile IDs with
 * their site groups, and the column names and data types of the members table, are read the same
 * way. Every method that opens a reader copies each row into a new list and closes the reader
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Data.SqlClient;
using System.Data;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Data
{
    class ScreenProfiles:BaseDataObject
    {
        #region Column Names
        /// <summary>
        /// Column names read from the result sets; ProfileSectionDescription maps the Description
        /// column.
        /// </summary>
        public const string ProfileDescription = "ProfileDescription";
        public const string FieldID = "FieldID";
        public const string FieldStatus = "FieldStatus";
        public const string ProfileId = "ProfileID";
        public const string SectionID = "SectionID";
        public const string SortOrder = "SortOrder";
        public const string ProfileSectionDescription = "Description";
        public const string SectionType = "SectionType";
        public const string TypeInd = "TypeInd";
        public const string UserFieldId = "UserFieldId";
        #endregion

        #region Constructor
        public ScreenProfiles()
            : base()
        { }

        /// <summary>
        /// Passes the connection string to the base data object, while the parameterless
        /// constructor uses the base's parameterless constructor.
        /// </summary>
        public ScreenProfiles(string connectionString)
            : base(connectionString)
        {

        }
        #endregion
        #region Data access
        /// <summary>
        /// Sends the profile ID as a 15-character parameter to
        /// GCUSP_ScreenProfileFieldsWithSectionsByProfile and maps each row with ReadDataReader; no
        /// rows yield an empty list.
        /// </summary>
        public List<ScreenProfileDetails> GetScreenProfileFieldsWithSectionsByProfile(string ProfileID)
        {
            SetInputParameter("@ProfileID", SqlDbType.NVarChar,15, ProfileID);
            SqlDataReader dr = ExecuteStoredProc("GCUSP_ScreenProfileFieldsWithSectionsByProfile");
            List<ScreenProfileDetails> profileDetailsCollection = new List<ScreenProfileDetails>();
            while (dr.Read())
            {
                profileDetailsCollection.Add(ReadDataReader(dr));
            }            
            dr.Close();
            return profileDetailsCollection;
        }

       
        public List<ScreenProfileDetails> GetScreenProfileAvailableFieldsWithUserFields(string ProfileID, string SiteGroupId)
        {
            SetInputParameter("@ProfileID", SqlDbType.NVarChar,15, ProfileID);
            
            if (!string.IsNullOrEmpty(SiteGroupId))
            {
                SetInputParameter("@SiteGroupId", SqlDbType.NVarChar,15, SiteGroupId);
            }

            SqlDataReader dr = ExecuteStoredProc("GCUSP_ScreenProfileAvailableFieldsWithUserFields");
            List<ScreenProfileDetails> profileDetailsCollection = new List<ScreenProfileDetails>();
            while (dr.Read())
            {
                profileDetailsCollection.Add(ReadDataReaderWithUserFields(dr));
            }
            dr.Close();
            return profileDetailsCollection;
        }

       
        /// <summary>
        /// The reader is closed here once all rows have been read.
        /// </summary>
        public List<ProfileInfo> GetProfileIds()
        {
            SqlDataReader reader = base.ExecuteStoredProc("GCUSP_GetCOnfig_ScreenProfiles");
            List<ProfileInfo> profileFieldDataTypeList = new List<ProfileInfo>(); 
            while(reader.Read())
            {
                profileFieldDataTypeList.Add(ReadProfileIds(reader));
            }
            reader.Close();
            return profileFieldDataTypeList;  
        }

        
        /// <summary>
        /// Lists the column name and data type of each column in tables named members, read from
        /// INFORMATION_SCHEMA. With singledB false the match is by table name alone, so a members
        /// table in several schemas contributes columns from each; with true only the Members
        /// schema is read.
        /// </summary>
        public List<DataInfo> GetAndReadFieldDataTypes(bool singledB=false)
        {
            SqlDataReader reader;
            
            if(singledB.Equals(false))
            {
                reader = base.ExecuteCommand("select * from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = 'members'");
            }
            else
            {
                reader = base.ExecuteCommand("select * from INFORMATION_SCHEMA.COLUMNS where TABLE_NAME = 'members' and TABLE_SCHEMA = 'Members'");
            }
            List<DataInfo> profileFieldDataTypeList = new List<DataInfo>();
            while (reader.Read())
            {
                DataInfo dataInfo = new DataInfo();
                dataInfo.FieldName = Convert.ToString(reader["COLUMN_NAME"]);
                dataInfo.DataType = Convert.ToString(reader["DATA_TYPE"]);
                profileFieldDataTypeList.Add(dataInfo);
            }
            reader.Close();

            return profileFieldDataTypeList;  
        }

        /// <summary>
        /// Maps the current row's ID and SiteGroupID columns to a ProfileInfo; the caller must
        /// already have advanced the reader with Read.
        /// </summary>
        public ProfileInfo ReadProfileIds(SqlDataReader dr)
        {
            ProfileInfo profileInfo = new ProfileInfo()
            {
                Id = Convert.ToString(dr["ID"]),
                SiteGroupId = Convert.ToString(dr["SiteGroupID"])
            };

            return profileInfo;
        }


        
        /// <summary>
        /// Does the same work as GetProfileIds, and its reader is likewise closed after reading.
        /// </summary>
        public List<ProfileInfo> GetAndReadProfileIds()
        {
            
            SqlDataReader reader = base.ExecuteStoredProc("GCUSP_GetCOnfig_ScreenProfiles");
            List<ProfileInfo> profileIds = new List<ProfileInfo>(); 

            while(reader.Read())
            {
                profileIds.Add(ReadProfileIds(reader));
            }
            reader.Close();
            return profileIds;
        }
     
        #endregion

        #region DataReader
        /// <summary>
        /// Builds a ScreenProfileDetails from the current row. FieldStatus is read as a byte and
        /// cast to the FieldStatus enum, so the column must hold a value convertible to byte;
        /// DataState is set to Loaded on the new object.
        /// </summary>
        private ScreenProfileDetails ReadDataReader(SqlDataReader dr)
        {
            ScreenProfileDetails profileDetails = new ScreenProfileDetails();
            profileDetails.ProfileDescription = Convert.ToString(dr[ProfileDescription]);
            profileDetails.FieldID = Convert.ToInt32(dr[FieldID]);
            profileDetails.FieldStatus = (MeldaRen.Core.Constants.FieldStatus)Convert.ToByte(dr[FieldStatus]);
            profileDetails.ProfileId = Convert.ToString(dr[ProfileId]);
            profileDetails.SectionID = Convert.ToInt32(dr[SectionID]);
            profileDetails.SortOrder = Convert.ToInt32(dr[SortOrder]);
            profileDetails.ProfileSectionDescription = Convert.ToString(dr[ProfileSectionDescription]);
            profileDetails.SectionType = Convert.ToInt32(dr[SectionType]);
            profileDetails.DataState = DataState.Loaded;
            return profileDetails;
        }

        /// <summary>
        /// Applies the same mapping plus the user-field columns, which may be NULL. A NULL TypeInd
        /// gives TypeInd 0 and IsUserField false, while any non-NULL TypeInd gives IsUserField
        /// true; a NULL UserFieldId gives 0.
        /// </summary>
        private ScreenProfileDetails ReadDataReaderWithUserFields(SqlDataReader dr)
        {
            ScreenProfileDetails profileDetails = new ScreenProfileDetails();
            profileDetails.ProfileDescription = Convert.ToString(dr[ProfileDescription]);
            profileDetails.FieldID = Convert.ToInt32(dr[FieldID]);
            profileDetails.FieldStatus = (MeldaRen.Core.Constants.FieldStatus)Convert.ToByte(dr[FieldStatus]);
            profileDetails.ProfileId = Convert.ToString(dr[ProfileId]);
            profileDetails.SectionID = Convert.ToInt32(dr[SectionID]);
            profileDetails.SortOrder = Convert.ToInt32(dr[SortOrder]);
            profileDetails.ProfileSectionDescription = Convert.ToString(dr[ProfileSectionDescription]);
            profileDetails.SectionType = Convert.ToInt32(dr[SectionType]);
            profileDetails.TypeInd = dr[TypeInd] is DBNull ? 0 : Convert.ToInt32(dr[TypeInd]);
            profileDetails.IsUserField = !(dr[TypeInd] is DBNull);
            profileDetails.UserFieldId = dr[UserFieldId] is DBNull ? 0 : Convert.ToInt32(dr[UserFieldId]);
            profileDetails.DataState = DataState.Loaded;
            return profileDetails;
        }

        #endregion

    }
}
