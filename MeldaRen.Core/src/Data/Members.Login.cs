/*
 * Data-access methods on the partial Members class cover member login, password and password-reset
 * requests, marketing preferences, member user fields and bank account details. Nearly every
 * method first calls ResetParameters, because the parameter set lives on the instance and is
 * shared by all of these methods. It then adds typed input parameters and runs a stored procedure
 * or SQL text through the BaseDataObject helpers, mapping the reader, table, scalar or status into
 * a return value. A reset-link flow is formed by InsertPasswordRequest storing a link,
 * GetPasswordRequest or VerifyPasswordRequest looking it up, and RemovePasswordRequest deleting it
 * by the same link. The login lookups come in overload families that differ only in which optional
 * parameters they send.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Constants.Members;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Data
{
    public partial class Members : BaseDataObject, IMembersData
    {
        #region Member functions
        /// <summary>
        /// Updates the password for a given memberID
        /// </summary>
        /// <param name="password">String to update the password to</param>
        /// <param name="memberId">integer value of member ID to locate member</param>
        /// <returns></returns>
        public int UpdatePassword(string password, int memberId)
        {
            // Starts at 0 and is passed by reference so ExecuteStoredProc can write the
            // procedure's result into it; whatever it holds afterwards is returned as is.
            int updateResult = 0;
            ResetParameters();
            SetInputParameter("@Password", SqlDbType.NVarChar, 50, password);
            SetInputParameter("@MEMBERID", SqlDbType.Int, memberId);
            ExecuteStoredProc("GCUSP_ConnectUpdatePassword2", ref updateResult);
            return updateResult;
        }

        public int UpdateSecurePassword(string password, int memberId, string salt)
        {
            var updateResult = 0;
            // Clears parameters left over from any earlier call on this instance, so only the
            // three below reach the procedure.
            ResetParameters();
            SetInputParameter("@Password", SqlDbType.NVarChar, 50, password);
            SetInputParameter("@MEMBERID", SqlDbType.Int, memberId);
            // The salt is passed beside the password value; this method does not hash or combine
            // them, so the caller must supply both already prepared.
            SetInputParameter("@SALT", SqlDbType.NVarChar, 50, salt);
            ExecuteStoredProc("GCUSP_UpdateSecurePassword", ref updateResult);
            return updateResult;
        }

        /// <summary>
        /// Verifies a password request against the database
        /// </summary>
        /// <param name="linkid">the id from the database of the password request</param>
        /// <param name="siteId">The siteid generating this request</param>
        /// <param name="memberId">The ID of the member who has requested the password, used to filter the search results</param>
        /// <returns></returns>
        public bool VerifyPasswordRequest(string linkid, string siteid, int memberId)
        {
            ResetParameters();
            SetInputParameter("@linkid", SqlDbType.NVarChar, 50, linkid);
            SetInputParameter("@siteid", SqlDbType.NVarChar, 15, siteid);
            SetInputParameter("@memberid", SqlDbType.Int, memberId);

            // The date read from the result rows is not used in the returned value; only whether
            // any row came back decides the answer.
            DateTime requestDate = DateTime.Now;
            bool found = false;

            // The reader is disposed by the using block, so the connection's reader is released
            // even when no row matches.
            using (SqlDataReader reader = ExecuteStoredProc("GCUSP_ConnectVerifyPasswordRequest"))
            {
                // Any number of rows counts the same: one row or several both give true, and zero
                // rows gives false.
                while (reader.Read())
                {
                    requestDate = Convert.ToDateTime(reader["RequestDate"]);
                    found = true;
                }
            }

            return found;
        }

        /// <summary>
        /// Verifies a password request against the database
        /// </summary>
        /// <param name="linkid">the id from the database of the password request</param>
        /// <param name="memberId">The ID of the member who has requested the password, used to filter the search results</param>
        /// <param name="tokenValidityMinutes">Token validity duration in minutes.Used to in check if reset password request is expired.</param>
        /// <returns></returns>
        public DataTable GetPasswordRequest(string linkid, int memberID, int? tokenValidityMinutes)
        {
            ResetParameters();
            SetInputParameter("@linkid", SqlDbType.NVarChar, 50, linkid);
            SetInputParameter("@memberid", SqlDbType.Int, memberID);
            //Pass @TokenValidityMinutes to GCUSP_GetPasswordRequest to check if there are any active Reset request link created during the date timespan of @TokenValidityMinutes
            if (tokenValidityMinutes != null)
            {
                SetInputParameter("@TokenValidityMinutes", SqlDbType.Int, tokenValidityMinutes);
            }
            // The table is returned as is; an empty table means no matching request, and callers
            // read its columns themselves.
            DataTable dtblResetPasswordRequests = ExecuteDataTable("GCUSP_GetPasswordRequest", CommandType.StoredProcedure);
            return dtblResetPasswordRequests;
        }

        public int ValidateMemberLoginType(string loginTypeValue, IdentificationType webIdentificationType)
        {
            int memberId = -1;
            ResetParameters();
            // The enum is narrowed to byte before it is sent as an Int parameter, so its
            // underlying value must fit in 0 to 255.
            SetInputParameter("@idType", SqlDbType.Int, (byte)webIdentificationType);
            SetInputParameter("@typeValue", SqlDbType.NVarChar, 255, loginTypeValue);

            // Only the first column of the first row is read from the procedure's result.
            object result = ExecuteScalar("GCUSP_ValidateByIdentifierType");

            // Null, DBNull and any value of zero or less all become -1. For example a scalar of 0
            // gives -1 and a scalar of 42 gives 42; a value that Convert.ToInt32 cannot convert
            // throws instead.
            if ((result == null) || (result == DBNull.Value) || !(Convert.ToInt32(result) > 0))
                memberId = -1;
            else
                memberId = Convert.ToInt32(result);

            return memberId;
        }

        /// <summary>
        /// Inserts a password request into the system
        /// </summary>
        /// <param name="randomLink">The content of the link that will be required to compare with an inputted value</param>
        /// <param name="memberId">The unique id of the member requesting the thing</param>
        /// <param name="siteId">The site from where this requested has been generated</param>
        /// <param name="requestType">The type of request that has been generated - IE Password Request. Future variants would use this as well</param>
        /// <returns>-1 for an insufficient rows inserted or database fail, the ID of the password request otherwise</returns>
        public int InsertPasswordRequest(string randomLink, int memberId, string siteId, ValidationMode requestType)
        {
            ResetParameters();
            SetInputParameter("@LinkId", SqlDbType.NVarChar, 50, randomLink);
            SetInputParameter("@siteid", SqlDbType.NVarChar, 15, siteId);
            SetInputParameter("@memberid", SqlDbType.Int, memberId);
            // As with the identification type, the request mode is sent through its byte value.
            SetInputParameter("@requesttype", SqlDbType.Int, (byte)requestType);

            // Stays -1 unless ExecuteStoredProc writes a value back through the ref argument,
            // which matches the documented -1 on failure.
            int result = -1;

            ExecuteStoredProc("GCUSP_InsertPasswordRequest", ref result);

            return result;
        }

        /// <summary>
        /// Remove a password request from the system given a link randomly generated
        /// </summary>
        /// <param name="randomLink">The content of the link that will be required to compare with an inputted value</param>
        public void RemovePasswordRequest(string randomLink)
        {
            ResetParameters();
            SetInputParameter("@LinkId", SqlDbType.NVarChar, 50, randomLink);

            // The reader is only needed to run the procedure; the empty using block disposes it at
            // once, so nothing from the result is read.
            using (var reader = (ExecuteStoredProc("GCUSP_RemovePasswordRequest")))
            {
            }
        }


        /// <summary>
        /// Identifier and validator enums are sent through their byte values as NVarChar
        /// parameters, so the procedure receives their numbers as text.
        /// </summary>
        public DataTable MemberLoginIdOrLogonId(IdentificationType identificationType, string identificationId, ValidationType validationType, string validationId, string defaultSite)
        {
            ResetParameters();
            SetInputParameter("@Indentifier", SqlDbType.NVarChar, 25, (byte)identificationType);
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 50, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationId);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            // All three MemberLoginIdOrLogonId overloads run this same procedure and differ only
            // in the optional parameter they add.
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLogin1", CommandType.StoredProcedure);
            return dataTable;
        }

        public DataTable MemberLoginIdOrLogonId(IdentificationType identificationType, string identificationId, ValidationType validationType, string validationId, string defaultSite, int? loginAttempts)
        {
            ResetParameters();
            SetInputParameter("@Indentifier", SqlDbType.NVarChar, 25, (byte)identificationType);
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 50, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationId);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            // A null attempts count leaves the parameter out, so this overload then sends the same
            // set as the five-argument version.
            if (loginAttempts.HasValue)
                SetInputParameter("@LoginAttempts", SqlDbType.Int, 25, loginAttempts.Value);
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLogin1", CommandType.StoredProcedure);
            return dataTable;
        }

        public DataTable MemberLoginIdOrLogonId(IdentificationType identificationType, string identificationId, ValidationType validationType, string validationId, string defaultSite, string applicationId)
        {
            ResetParameters();
            SetInputParameter("@Indentifier", SqlDbType.NVarChar, 25, (byte)identificationType);
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 50, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationId);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            // Both null and empty application ids are left out, so passing "" behaves like the
            // five-argument overload.
            if (!string.IsNullOrEmpty(applicationId))
            {
                SetInputParameter("@applicationid", SqlDbType.NVarChar, 15, applicationId);
            }
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLogin1", CommandType.StoredProcedure);
            return dataTable;
        }

        /// <summary>
        /// Method to login member with thier Card number.
        /// </summary>
        /// <param name="identificationId"></param>
        /// <param name="validationType"></param>
        /// <param name="validationId"></param>
        /// <param name="defaultSite"></param>
        /// <returns></returns>
        public DataTable MemberLoginCardId(string identificationId, ValidationType validationType, string validationId, string defaultSite)
        {
            // Unlike the identifier-type login, no identifier type is sent here; only the raw card
            // value is passed, and it is allowed up to 255 characters.
            ResetParameters();
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 255, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationId);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLogin2", CommandType.StoredProcedure);
            return dataTable;
        }

        public DataTable MemberLoginCardId(string identificationId, ValidationType validationType, string validationId, string defaultSite, int? loginAttempts)
        {
            ResetParameters();
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 255, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationId);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            // Sent only when a value is present, so a null count gives the same call as the
            // four-argument overload.
            if (loginAttempts.HasValue)
                SetInputParameter("@LoginAttempts", SqlDbType.Int, 25, loginAttempts.Value);
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLogin2", CommandType.StoredProcedure);
            return dataTable;
        }
        /// <summary>
        /// Method to login member with thier Card number.
        /// </summary>
        /// <param name="identificationId"></param>
        /// <param name="validationType"></param>
        /// <param name="validationId"></param>
        /// <param name="defaultSite"></param>
        /// <returns></returns>
        public DataTable MemberLoginCardId(string identificationId, ValidationType validationType, string validationId, string defaultSite, string ApplicationId)
        {
            ResetParameters();
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 255, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationId);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            // Null and empty ids are both omitted; note the parameter name here is @applicationId.
            if (!string.IsNullOrEmpty(ApplicationId)) SetInputParameter("@applicationId", SqlDbType.NVarChar, 15, ApplicationId);
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLogin2", CommandType.StoredProcedure);
            return dataTable;

        }

        public DataTable MemberLoginEmailId(string identificationId, ValidationType validationType, string validationId, string defaultSite)
        {
            // Delegates with duplicates allowed, so callers of this short form always get the
            // allowDuplicates = true behaviour.
            return MemberLoginEmailId(identificationId, validationType, validationId, defaultSite, true);
        }



        public DataTable MemberLoginEmailId(string identificationId, ValidationType validationType, string validationID, string defaultSite, bool allowDuplicates)
        {
            ResetParameters();
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 255, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationID);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            // The flag becomes 1 for true and 0 for false, since it is sent as an Int rather than
            // a bit.
            SetInputParameter("@AllowDuplicates", SqlDbType.Int, 25, (allowDuplicates) ? 1 : 0);
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLoginByEmail", CommandType.StoredProcedure);
            return dataTable;
        }

        public DataTable MemberLoginEmailId(string identificationId, ValidationType validationType, string validationId, string defaultSite, bool allowDuplicates, int? loginAttempts)
        {
            ResetParameters();
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 255, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationId);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            SetInputParameter("@AllowDuplicates", SqlDbType.Int, 25, (allowDuplicates) ? 1 : 0);
            // Null leaves @LoginAttempts out, matching the five-argument overload's parameter set.
            if (loginAttempts.HasValue)
                SetInputParameter("@LoginAttempts", SqlDbType.Int, 25, loginAttempts.Value);
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLoginByEmail", CommandType.StoredProcedure);
            return dataTable;
        }

        public DataTable MemberLoginEmailId(string identificationId, ValidationType validationType, string validationId, string defaultSite, bool allowDuplicates, int? loginAttempts, string applicationId)
        {
            ResetParameters();
            SetInputParameter("@IdentifierVal", SqlDbType.NVarChar, 255, identificationId);
            SetInputParameter("@Validator", SqlDbType.NVarChar, 25, (byte)validationType);
            SetInputParameter("@ValidatorVal", SqlDbType.NVarChar, 255, validationId);
            SetInputParameter("@defaultSite", SqlDbType.NVarChar, 25, defaultSite);
            SetInputParameter("@AllowDuplicates", SqlDbType.Int, 25, (allowDuplicates) ? 1 : 0);
            // Each optional value is checked on its own, so any combination of the two may be
            // sent.
            if (loginAttempts.HasValue)
                SetInputParameter("@LoginAttempts", SqlDbType.Int, 25, loginAttempts.Value);
            if ((!string.IsNullOrEmpty(applicationId)))
                SetInputParameter("@ApplicationId", SqlDbType.NVarChar, 15, applicationId);
            DataTable dataTable = ExecuteDataTable("GCUSP_MemberLoginByEmail", CommandType.StoredProcedure);
            return dataTable;
        }

        public object CheckMemberDDBankDetailsExist(int memberId, int eftSystemId)
        {
            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@EFTSystemID", SqlDbType.Int, eftSystemId);

            // The raw scalar is returned untouched; it may be null or DBNull when no row comes
            // back, and callers must interpret it.
            object result = ExecuteScalar("GCUSP_MemberBankAccountDetailExist");

            return result;
        }

        public MemberPreferences GetMemberPreferences(int memberId)
        {
            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);

            // This reader is not inside a using block; it is released by the Close call further
            // down.
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetMembersPreferences");

            MemberPreferences preferences = null;

            // Only the first row is read; if there is none, the method returns null rather than an
            // empty preferences object.
            if (reader.Read())
            {
                // The six core flags are read unconditionally, so each of these columns must exist
                // and hold a value Convert.ToBoolean accepts. DataState starts as Empty.
                preferences = new MemberPreferences()
                {
                    EmailsForMktgInd = Convert.ToBoolean(reader["EmailsForMktgInd"]),
                    FaxForMktgInd = Convert.ToBoolean(reader["FaxForMktgInd"]),
                    MailsForMktgInd = Convert.ToBoolean(reader["MailsForMktgInd"]),
                    SMSForMktgInd = Convert.ToBoolean(reader["SMSForMktgInd"]),
                    TelephonesForMktgInd = Convert.ToBoolean(reader["TelephonesForMktgInd"]),
                    ThirdPartyMktgInd = Convert.ToBoolean(reader["ThirdPartyMktgInd"]),
                    MemberId = memberId,
                    DataState = DataState.Empty,
                };

                // The two Com flags are optional: when the column is missing from the result or
                // holds DBNull, the nullable property keeps its default.
                if (reader.FieldExists("ComBookingInd"))
                {
                    if (reader["ComBookingInd"] != null && reader["ComBookingInd"] != DBNull.Value)
                    {
                        preferences.ComBookingInd = Convert.ToBoolean(reader["ComBookingInd"]);
                    }
                }

                if (reader.FieldExists("ComCourseInd"))
                {
                    if (reader["ComCourseInd"] != null && reader["ComCourseInd"] != DBNull.Value)
                    {
                        preferences.ComCourseInd = Convert.ToBoolean(reader["ComCourseInd"]);
                    }
                }
            }

            reader.Close();

            return preferences;
        }

        public List<MemberUserFields> GetMemberUserFields(int memberId)
        {
            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);

            // Each row of the table becomes one MemberUserFields object; a null or empty table
            // yields an empty list, never null.
            DataTable dataTable = ExecuteDataTable("GCUSP_GetMemberUserFields", CommandType.StoredProcedure);

            var memberUserFields = new List<MemberUserFields>();

            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                foreach (DataRow row in dataTable.Rows)
                {
                    memberUserFields.Add(
                        new MemberUserFields
                        {
                            UserFieldId = Convert.ToInt32(row["UserFieldID"]),
                            Val = Convert.ToString(row[UserFieldValue]),
                            MemberId = memberId,
                            DataState = DataState.Empty
                        });
                }
            }

            return memberUserFields;
        }

        public bool AddMemberPreferences(MemberPreferences memPreferences)
        {
            ResetParameters();

            // Each boolean flag is sent as a TinyInt parameter.
            SetInputParameter("@MemberID", SqlDbType.Int, memPreferences.MemberId);
            SetInputParameter("@EmailsForMktgInd", SqlDbType.TinyInt, memPreferences.EmailsForMktgInd);
            SetInputParameter("@FaxForMktgInd", SqlDbType.TinyInt, memPreferences.FaxForMktgInd);
            SetInputParameter("@MailsForMktgInd", SqlDbType.TinyInt, memPreferences.MailsForMktgInd);
            SetInputParameter("@SMSForMktgInd", SqlDbType.TinyInt, memPreferences.SMSForMktgInd);
            SetInputParameter("@TelephonesForMktgInd", SqlDbType.TinyInt, memPreferences.TelephonesForMktgInd);
            SetInputParameter("@ThirdPartyMktgInd", SqlDbType.TinyInt, memPreferences.ThirdPartyMktgInd);
            // The nullable flags are sent only when set, so an unset flag reaches the procedure as
            // an absent parameter rather than as a null.
            if (memPreferences.ComBookingInd.HasValue)
            {
                SetInputParameter("@ComBookingInd", SqlDbType.TinyInt, memPreferences.ComBookingInd);
            }

            if (memPreferences.ComCourseInd.HasValue)
            {
                SetInputParameter("@ComCourseInd", SqlDbType.TinyInt, memPreferences.ComCourseInd);
            }

            int result = -1;
            // The numeric result is not used; success is judged only by the returned status being
            // ReturnValue.Success.
            ReturnValue returnValue = ExecuteStoredProc("GCUSP_MembersPreferencesInsert", ref result);

            return (returnValue == ReturnValue.Success);
        }

        public bool UpdateMemberPreferences(MemberPreferences memPreferences)
        {
            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memPreferences.MemberId);
            SetInputParameter("@EmailsForMktgInd", SqlDbType.TinyInt, memPreferences.EmailsForMktgInd);
            SetInputParameter("@FaxForMktgInd", SqlDbType.TinyInt, memPreferences.FaxForMktgInd);
            SetInputParameter("@MailsForMktgInd", SqlDbType.TinyInt, memPreferences.MailsForMktgInd);
            SetInputParameter("@SMSForMktgInd", SqlDbType.TinyInt, memPreferences.SMSForMktgInd);
            SetInputParameter("@TelephonesForMktgInd", SqlDbType.TinyInt, memPreferences.TelephonesForMktgInd);
            SetInputParameter("@ThirdPartyMktgInd", SqlDbType.TinyInt, memPreferences.ThirdPartyMktgInd);
            // The same optional-flag rule as the insert applies: unset Com flags are not sent.
            if (memPreferences.ComBookingInd.HasValue)
            {
                SetInputParameter("@ComBookingInd", SqlDbType.TinyInt, memPreferences.ComBookingInd);
            }
            if (memPreferences.ComCourseInd.HasValue)
            {
                SetInputParameter("@ComCourseInd", SqlDbType.TinyInt, memPreferences.ComCourseInd);
            }

            int result = -1;
            // As with the insert, only the status decides the returned bool.
            ReturnValue returnValue = ExecuteStoredProc("GCUSP_MembersPreferencesUpdate", ref result);

            return (returnValue == ReturnValue.Success);
        }

        /// <summary>
        /// Replaces the member's whole set of user fields: all existing rows are deleted and every
        /// item in the list is inserted, inside one transaction. An empty list therefore leaves the
        /// member with no user fields.
        /// </summary>
        public bool UpdateMemberUserFields(int memberId, List<MemberUserFields> memberUserFields, bool useGlobalTrans = false)
        {

            try
            {
                // The transaction must be started before the delete so that the delete and the
                // inserts commit or roll back together.
                StartTransaction();
                ResetParameters();
                SetInputParameter("@memberId", SqlDbType.Int, memberId);
                // ExecuteScalar is used to run a plain delete statement; its result is ignored.
                ExecuteScalar("Delete From [dbo].MemberUserFields where MemberId = @memberId", CommandType.Text);

                // Clears @memberId from the delete so the loop can add it again for each insert.
                ResetParameters();
                foreach (MemberUserFields userField in memberUserFields)
                {
                    SetInputParameter("@memberId", SqlDbType.Int, memberId);
                    SetInputParameter("@UserFieldId", SqlDbType.SmallInt, userField.UserFieldId);
                    SetInputParameter("@val", SqlDbType.NVarChar, 255, userField.Val);
                    ExecuteScalar("Insert Into [dbo].MemberUserFields (MemberId, UserFieldId, Val) VALUES (@memberId, @UserFieldId, @val)", CommandType.Text);
                    // Resets after every row so the next row's parameters start from an empty set
                    // instead of being added beside the previous row's names.
                    ResetParameters();
                }
            }
            catch (Exception ex)
            {
                // On any failure the error is logged, the transaction is rolled back and the
                // connection closed, whatever useGlobalTrans is, and false is returned without
                // throwing.
                AppException.LogError("Error in UpdateMemberUserFields", ex);

                RollbackSqlTransaction();
                CloseConnection();

                return false;
            }
            // With useGlobalTrans true the work is neither committed nor closed here, so the
            // caller owns the open transaction and must commit it.
            if (!useGlobalTrans)
            {
                CommitSqlTransaction();
                CloseConnection();
            }
            return true;
        }
        public void SaveMemberUserField(int memberId, MemberUserField memberUserField)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@memberId", SqlDbType.Int, memberId);
                SetInputParameter("@UserFieldId", SqlDbType.SmallInt, memberUserField.ID);
                SetInputParameter("@Val", SqlDbType.NVarChar, 255, memberUserField.Val);

                // The call is made by procedure name with the parameters set above; any scalar it
                // returns is discarded.
                ExecuteScalar("GCUSP_SaveMemberUserField");

                ResetParameters();
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message is prefixed with this
                // method's name.
                throw new Exception("Error in SaveMemberUserField: " + ex.Message, ex.InnerException);
            }
        }

        public int VerifyMember(MemberFilter filters)
        {
            try
            {
                ResetParameters();
                // Empty strings in the filter are turned into null before being sent, so an empty
                // field and a null field reach the procedure the same way.
                SetInputParameter("@firstname", SqlDbType.VarChar, (filters.FirstName == "" ? null : filters.FirstName));
                SetInputParameter("@surname", SqlDbType.VarChar, (filters.LastName == "" ? null : filters.LastName));
                SetInputParameter("@birthDate", SqlDbType.DateTime, newDateToNullableDate(filters.DOB));
                SetInputParameter("@loginId", SqlDbType.VarChar, (filters.LoginID == "" ? null : filters.LoginID));
                SetInputParameter("@homePostalCode", SqlDbType.VarChar, (filters.HomePostalCode == "" ? null : filters.HomePostalCode));
                SetInputParameter("@workPostalCode", SqlDbType.VarChar, (filters.WorkPostalCode == "" ? null : filters.WorkPostalCode));
                SetInputParameter("@homeEmailAddress", SqlDbType.VarChar, (filters.HomeEmail == "" ? null : filters.HomeEmail));
                SetInputParameter("@workEmailAddress", SqlDbType.VarChar, (filters.WorkEmail == "" ? null : filters.WorkEmail));

                int returnValue = -1;
                // The value written back through returnValue is not what this method returns; the
                // status is used instead.
                ReturnValue result = ExecuteStoredProc("GCUSP_CheckMember", ref returnValue);

                // The int returned is the status result converted through its string form by
                // Int32.Parse.
                return Int32.Parse(result.ToString());
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // The finally block closes the connection whether the call succeeds or throws.
                CloseConnection();
            }

        }

        public bool AddMemberBankAccountDetails(int memberId, string accountName, string accountNumber, string sortCode, string memberReference)
        {
            try
            {
                ResetParameters();
                // Every value, the integer member id included, is sent as a VarChar parameter.
                SetInputParameter("@MemberID", SqlDbType.VarChar, memberId);
                SetInputParameter("@AccName", SqlDbType.VarChar, accountName);
                SetInputParameter("@AccNumber", SqlDbType.VarChar, accountNumber);
                SetInputParameter("@AccSortCode", SqlDbType.VarChar, sortCode);
                SetInputParameter("@Reference", SqlDbType.VarChar, memberReference);
                int result = -1;

                ReturnValue returnValue = ExecuteStoredProc("GCUSP_InsertMemberBankAccDetails", ref result);
                // True only when the procedure's status is ReturnValue.Success; the numeric result
                // is ignored.
                return (returnValue == ReturnValue.Success);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public bool AddUpdateMemberBankAccountDetails(Transport.AccountDetails bankingDetails)
        {
            try
            {
                ResetParameters();
                SetInputParameter("@MemberID", SqlDbType.VarChar, bankingDetails.MemberId);
                SetInputParameter("@AccName", SqlDbType.VarChar, bankingDetails.AccountName);
                SetInputParameter("@AccNumber", SqlDbType.VarChar, bankingDetails.AccountNumber);
                SetInputParameter("@AccSortCode", SqlDbType.VarChar, bankingDetails.SortCode);
                SetInputParameter("@Reference", SqlDbType.VarChar, bankingDetails.Reference);
                // The encrypted account number and sort code are sent as NVarChar next to the
                // plain values, so the procedure receives both forms.
                SetInputParameter("@EncryptedAccNumber", SqlDbType.NVarChar, bankingDetails.EncryptedAccountNumber);
                SetInputParameter("@EncryptedSortCode", SqlDbType.NVarChar, bankingDetails.EncryptedSortCode);

                // The AUDDIS action is sent as the @AlwaysInsert bit only when it is set;
                // otherwise the parameter is left out.
                if (bankingDetails.AuddisAction != null)
                {
                    SetInputParameter("@AlwaysInsert", SqlDbType.Bit, bankingDetails.AuddisAction);
                }
                int result = -1;

                ReturnValue returnValue = ExecuteStoredProc("GCUSP_InsertUpdateMemberBankAccDetails", ref result);
                return (returnValue == ReturnValue.Success);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public AccountDetails GetMemberBankAccount(int memberId, int eftSystemId)
        {
            AccountDetails acctDetail = null;

            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@EftSystemId", SqlDbType.Int, eftSystemId);

            DataTable dataTable = ExecuteDataTable("GCUSP_GetMemberBankAccount", CommandType.StoredProcedure);
            // A result is built only when exactly one row comes back; zero rows and two or more
            // rows both give null.
            if (dataTable != null && dataTable.Rows != null && dataTable.Rows.Count == 1)
            {
                DataRow row = dataTable.Rows[0];

                acctDetail = new AccountDetails();
                acctDetail.AccountName = Convert.ToString(row["AccName"]);
                acctDetail.AccountNumber = Convert.ToString(row["AccNumber"]);
                // The stored integer is cast straight to the AuddisActions enum, so the column
                // must hold a non-null number.
                acctDetail.AuddisAction = (AccountDetails.AuddisActions)Convert.ToInt32(row["AUDDISAction"]);
                acctDetail.BankCode = Convert.ToString(row["BankCode"]);
                acctDetail.BIC = Convert.ToString(row["BIC"]);
                acctDetail.CardNumber = Convert.ToString(row["EncryptedCreditCardNumber"]);
                acctDetail.EftSystemId = eftSystemId;
                // ExpiryDate, like StartDate below, is converted with Convert.ToDateTime, which
                // throws on DBNull, so these columns must hold a value.
                acctDetail.ExpiryDate = Convert.ToDateTime(row["ExpiryDate"]);
                acctDetail.IBAN = Convert.ToString(row["IBAN"]);
                int issueNumber = 0;
                // The issue number is set only when the column's text parses as an int; a null or
                // non-numeric value leaves the property unset.
                if (int.TryParse(Convert.ToString(row["IssueNumber"]), out issueNumber)) acctDetail.IssueNumber = issueNumber;
                acctDetail.MemberId = memberId;
                acctDetail.NewInstruction = Convert.ToBoolean(row["NewInstructionInd"]);
                acctDetail.Reference = Convert.ToString(row["Reference"]);
                // SignatureDate is read through the ToValue extension with null as the default it
                // is given, unlike the other date columns.
                acctDetail.SignatureDate = dataTable.Rows[0]["SignatureDate"].ToValue<DateTime?>(null);
                // SiteId is not read from the result and is always set to an empty string here.
                acctDetail.SiteId = "";
                acctDetail.SortCode = Convert.ToString(row["SortCode"]);
                acctDetail.StartDate = Convert.ToDateTime(row["StartDate"]);
            }

            return acctDetail;
        }
        #endregion
    }
}
