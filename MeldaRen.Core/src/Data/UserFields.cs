/*
 * Reads user-field definitions and their options from the database into UserFieldDetails,
 * UserFieldOptions and UserField objects. Column names are kept in public constants that are
 * shared by the private ReadDataReader mapper and the by-id lookup. Each read method executes a
 * query, walks the reader row by row and closes it before returning. Every mapped object is marked
 * DataState.Loaded.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Handles database calls for the User Field data access
    /// </summary>
    internal class UserFields : BaseDataObject
    {
        #region Private variables
        /// <summary>
        /// Column names shared by ReadDataReader, GetUserFieldOptions and GetUserFieldById.
        /// Changing a value here changes which column all of them read.
        /// </summary>
        public const string Description = "Description";
        public const string Id = "Id";
        public const string TypeInd = "TypeInd";
        public const string DefaultTypeInd = "DefaultTypeInd";
        public const string DefaultValue = "DefaultValue";
        public const string SortOrder = "SortOrder";
        #endregion

        /// <summary>
        /// Default constructor
        /// </summary>
        public UserFields()
        {
        }

        /// <summary>
        /// Constructor to create a new instance based on the passed in string
        /// </summary>
        /// <param name="connectionString">Connection String</param>
        public UserFields(string connectionString)
            : base(connectionString)
        {
        }

        /// <summary>
        /// Gets the User Field listing
        /// </summary>
        public List<UserFieldDetails> GetAllUserFields()
        {
            // Each row is mapped through ReadDataReader, so the column rules there apply to every
            // entry in the list.
            var dr = ExecuteStoredProc("GCUSP_GetAllUserFields");
            var detailList = new List<UserFieldDetails>();

            while (dr.Read())
            {
                detailList.Add(ReadDataReader(dr));
            }

            dr.Close();
            return detailList;
        }

        /// <summary>
        /// Get the options for a user field
        /// </summary>
        public List<UserFieldOptions> GetUserFieldOptions(int UserFieldId)
        {
            SetInputParameter("@userFieldId", System.Data.SqlDbType.SmallInt, UserFieldId);
            // Inline SQL filtered by the @userFieldId parameter set just above. Every column is
            // selected, but only ID, Description and UserFieldId are mapped.
            var dr = ExecuteCommand("Select * FROM [dbo].UserFieldOptions Where UserFieldId = @userFieldId");
            var optionList = new List<UserFieldOptions>();

            while (dr.Read())
            {
                // ID and UserFieldId go through Convert.ToInt32, which throws InvalidCastException
                // on DBNull. Description becomes "" on DBNull.
                UserFieldOptions option = new UserFieldOptions
                {
                    Id = Convert.ToInt32(dr["ID"])
                    ,
                    Description = Convert.ToString(dr[Description])
                    ,
                    UserFieldId = Convert.ToInt32(dr["UserFieldId"])
                    ,
                    DataState = DataState.Loaded
                };

                optionList.Add(option);
            }

            dr.Close();
            return optionList;
        }


        /// <summary>
        /// The enum casts accept any integer, so a stored value with no named UserFieldTypeInd
        /// member still passes through unchanged. DBNull in Id, TypeInd, DefaultTypeInd or
        /// SortOrder makes Convert.ToInt32 throw.
        /// </summary>
        private UserFieldDetails ReadDataReader(System.Data.SqlClient.SqlDataReader dr)
        {
            var details = new UserFieldDetails();
            details.Description = Convert.ToString(dr[Description]);
            details.UserFieldId = Convert.ToInt32(dr[Id]);
            details.TypeInd = (UserFieldTypeInd)Convert.ToInt32(dr[TypeInd]);
            details.DefaultTypeInd = (UserFieldTypeInd)Convert.ToInt32(dr[DefaultTypeInd]);
            details.DefaultValue = Convert.ToString(dr[DefaultValue]);
            details.SortOrder = Convert.ToInt32(dr[SortOrder]);
            details.DataState = DataState.Loaded;

            return details;
        }

        /// <summary>
        /// Gets the user field details
        /// </summary>
        /// <param name="userFieldId">user field Id</param>

        public UserField GetUserFieldById(int userFieldId)
        {
            SetInputParameter("@UserFieldID", System.Data.SqlDbType.NVarChar, 15, userFieldId);
            var dr = ExecuteStoredProc("GCUSP_GetUserFieldInfo");
            UserField userField = new UserField();
           
                // Every row writes into the same UserField, so with two rows the second row's
                // values are returned. With no rows, a new UserField comes back with its default
                // values and DataState is never set to Loaded.
                while (dr.Read())
                {
                userField.UserFieldId = Convert.ToInt32(dr["ID"]);
                userField.Description = Convert.ToString(dr[Description]);
                userField.DescriptionSecondLanguage = Convert.ToString(dr["SecondLanguageDescription"]);
                userField.SortOrder = Convert.ToInt32(dr[SortOrder]);
                userField.TypeInd = (UserFieldTypeInd)Convert.ToInt32(dr[TypeInd]);
                userField.DefaultTypeInd = (UserFieldTypeInd)Convert.ToInt32(dr[DefaultTypeInd]);
                userField.DefaultValue = Convert.ToString(dr[DefaultValue]);
                userField.DataState = DataState.Loaded;
                }
                dr.Close();
            
            return userField;
        }
    }
}
