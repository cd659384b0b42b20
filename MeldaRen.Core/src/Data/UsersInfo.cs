/*
 * Queries user records on the database chosen by DatabasePrefix.System. Three GetUserDetails
 * overloads call GCUSP_GetUserInfo with growing sets of filters, GetUsersList reads id, name and
 * job title for every user, and VerifyUserExists runs a direct SELECT on the Users table. The
 * single-id overload returns one UserInfo or throws CustomException when nothing matches, while
 * the filter overloads return a list that may be empty. The three overloads map the same thirteen
 * columns, so a column change has to be made in all of them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport.ResultObjects;
using System.Linq;

namespace MeldaRen.Core.Data
{
    public class UsersInfo : BaseDataObject
    {
        public UsersInfo()
            : base(DatabasePrefix.System)
        {

        }

       /// <summary>
        /// Gets the users details.
       /// </summary>
       /// <param name="Id">The id.</param>
       /// <returns>UserInfo</returns>
        public UserInfo GetUserDetails(string Id)
        {
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, Id);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetUserInfo", CommandType.StoredProcedure);
            // A null table or zero rows throws CustomException with IdentifierNotFound, "User" and
            // the requested Id. Otherwise only Rows[0] is mapped, even if more rows come back.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                    // The boolean and numeric conversions throw on DBNull, so PasswordResetInd,
                    // UserLockedInd, ScreenOrientation, ChangePasswordPeriod and PreferredLanguage
                    // must hold values. The ChangePasswordPeriod column is stored as
                    // PasswordRenewalPeriod.
                    return new UserInfo
                    {
                        CardId = Convert.ToString(dataTable.Rows[0]["CardId"]),
                        Email = Convert.ToString(dataTable.Rows[0]["Email"]),
                        Id = Convert.ToString(dataTable.Rows[0]["ID"]),
                        Name = Convert.ToString(dataTable.Rows[0]["Name"]),
                        UserGroupDesc = Convert.ToString(dataTable.Rows[0]["UserGroupDesc"]),
                        UserGroupID = Convert.ToString(dataTable.Rows[0]["UserGroupId"]),
                        PasswordResetInd = Convert.ToBoolean(dataTable.Rows[0]["PasswordResetInd"]),
                        UserLockedInd = Convert.ToBoolean(dataTable.Rows[0]["UserLockedInd"]),
                        ScreenOrientation = Convert.ToInt16(dataTable.Rows[0]["ScreenOrientation"]),
                        PasswordRenewalPeriod = Convert.ToInt32(dataTable.Rows[0]["ChangePasswordPeriod"]),
                        PreferredLanguage = Convert.ToInt32(dataTable.Rows[0]["PreferredLanguage"]),
                        SiteGroupID = Convert.ToString(dataTable.Rows[0]["SiteGroupID"]),
                        JobTitle = Convert.ToString(dataTable.Rows[0]["JobTitle"])
                    };
            }
            else
                throw new CustomException(new ErrorMessage(CustomErrorMessages.IdentifierNotFound, "User", Id));

        }

        /// <summary>
        /// Same procedure with card, email and name filters added, declared with lengths 15, 25,
        /// 255 and 25. Returns an empty list instead of throwing when nothing matches.
        /// </summary>
        public  List<UserInfo> GetUserDetails(string Id, string cardId, string emailAddress, string name)
        {
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, Id);
            SetInputParameter("@CardID", SqlDbType.NVarChar, 25, cardId);
            SetInputParameter("@Email", SqlDbType.NVarChar, 255, emailAddress);
            SetInputParameter("@Name", SqlDbType.NVarChar, 25, name);

            List<UserInfo> userInfo = new List<UserInfo>();
            DataTable dataTable = ExecuteDataTable("GCUSP_GetUserInfo", CommandType.StoredProcedure);
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    UserInfo user = new UserInfo();
                    user.CardId = Convert.ToString(dataRow["CardId"]);
                    user.Email = Convert.ToString(dataRow["Email"]);
                    user.Id = Convert.ToString(dataRow["ID"]);
                    user.Name = Convert.ToString(dataRow["Name"]);
                    user.UserGroupDesc = Convert.ToString(dataRow["UserGroupDesc"]);
                    user.UserGroupID = Convert.ToString(dataRow["UserGroupId"]);
                    user.PasswordResetInd = Convert.ToBoolean(dataRow["PasswordResetInd"]);
                    user.UserLockedInd = Convert.ToBoolean(dataRow["UserLockedInd"]);
                    user.ScreenOrientation = Convert.ToInt16(dataRow["ScreenOrientation"]);
                    user.PasswordRenewalPeriod = Convert.ToInt32(dataRow["ChangePasswordPeriod"]);
                    user.PreferredLanguage = Convert.ToInt32(dataRow["PreferredLanguage"]);
                    user.SiteGroupID = Convert.ToString(dataRow["SiteGroupID"]);
                    user.JobTitle = Convert.ToString(dataRow["JobTitle"]);
                    userInfo.Add(user);
                }
            }
            return userInfo; 
        }
        /// <summary>
        /// Gets the users details.
        /// </summary>
        /// <param name="Id">The id.</param>
        /// <param name="cardId">The card id.</param>
        /// <param name="emailAddress">The email address.</param>
        /// <param name="name">The name.</param>
        /// <param name="jobTitle">The Job Title</param>
        /// <returns>List<UserInfo></returns>
         public  List<UserInfo> GetUserDetails(string Id, string cardId, string emailAddress, string name,string jobTitle)
            {
                // Adds @JobTitle, declared NVarChar of length 70, to the four filters of the
                // previous overload; the row mapping is identical.
                SetInputParameter("@UserID", SqlDbType.NVarChar, 15, Id);
                SetInputParameter("@CardID", SqlDbType.NVarChar, 25, cardId);
                SetInputParameter("@Email", SqlDbType.NVarChar, 255, emailAddress);
                SetInputParameter("@Name", SqlDbType.NVarChar, 25, name);
                SetInputParameter("@JobTitle",SqlDbType.NVarChar,70,jobTitle);

                List<UserInfo> userInfo = new List<UserInfo>();
                DataTable dataTable = ExecuteDataTable("GCUSP_GetUserInfo", CommandType.StoredProcedure);
                if (dataTable != null && dataTable.Rows.Count > 0)
                {
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        UserInfo user = new UserInfo();
                        user.CardId = Convert.ToString(dataRow["CardId"]);
                        user.Email = Convert.ToString(dataRow["Email"]);
                        user.Id = Convert.ToString(dataRow["ID"]);
                        user.Name = Convert.ToString(dataRow["Name"]);
                        user.UserGroupDesc = Convert.ToString(dataRow["UserGroupDesc"]);
                        user.UserGroupID = Convert.ToString(dataRow["UserGroupId"]);
                        user.PasswordResetInd = Convert.ToBoolean(dataRow["PasswordResetInd"]);
                        user.UserLockedInd = Convert.ToBoolean(dataRow["UserLockedInd"]);
                        user.ScreenOrientation = Convert.ToInt16(dataRow["ScreenOrientation"]);
                        user.PasswordRenewalPeriod = Convert.ToInt32(dataRow["ChangePasswordPeriod"]);
                        user.PreferredLanguage = Convert.ToInt32(dataRow["PreferredLanguage"]);
                        user.SiteGroupID = Convert.ToString(dataRow["SiteGroupID"]);
                        user.JobTitle = Convert.ToString(dataRow["JobTitle"]);
                        userInfo.Add(user);
                    }
                }
                return userInfo; 
            }


            /// <summary>
            /// Gets the users list.
            /// </summary>
            /// <returns></returns>
            public List<UserDetails> GetUsersList()
            {

                DataTable dataTable = ExecuteDataTable("MWS_GetUsersList", CommandType.StoredProcedure);
                // DBNull in ID, Name or JobTitle is swapped for string.Empty before conversion, so
                // none of the three properties ends up null. An empty result gives an empty list.
                return dataTable.Rows.Cast<DataRow>().Select(row => new UserDetails
                {
                    Id = System.Convert.ToString(row["ID"] == DBNull.Value ? string.Empty : row["ID"]),
                    Name = System.Convert.ToString(row["Name"] == DBNull.Value ? string.Empty : row["Name"]),
                    JobTitle = System.Convert.ToString(row["JobTitle"] == DBNull.Value ? string.Empty : row["JobTitle"])
                }).ToList();
            }

            /// <summary>
            /// method that gets the user details in Core.
            /// </summary>
            /// <param name="userId"></param>
            /// <returns></returns>
            public string VerifyUserExists(string userId)
            {
                ResetParameters();
                SetInputParameter("@UserId", SqlDbType.NVarChar, userId);
                // Runs inline SQL with @UserId bound as a parameter instead of calling a stored
                // procedure, and the using block disposes the reader when the method returns.
                using (var reader = ExecuteCommand("SELECT ID FROM [dbo].Users WHERE ID = @UserId"))
                {
                    string userIdFromCore = null;
                    // Returns the stored ID when a row exists and null when none does; only the
                    // first row is read.
                    if (reader.Read())
                    {
                        userIdFromCore = System.Convert.ToString(reader["ID"]); 
                    }
                    return userIdFromCore;
                }
            }
    }
}
