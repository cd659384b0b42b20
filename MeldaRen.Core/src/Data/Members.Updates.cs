/*
 * Wraps member-related stored procedures and a few parameterized SQL queries behind methods of the
 * Members data object. Each method first clears the parameter set held on the instance and adds
 * its own input and output parameters. It then runs one command and turns the reader, table or
 * affected-row count into a bool, number, list or transport object, and most methods wrap failures
 * in a new Exception and close the connection in a finally block. Because the parameters and the
 * connection belong to the instance, every call depends on the order reset, set, execute. The
 * credential path reads a site's PINs or passwords, hashes each with Bcrypt, stores the hashes one
 * member at a time, then runs a site-wide reset procedure.
 */
using MeldaRen.Core.Constants;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Linq;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using Meldaren.Core.HelperClasses;

namespace MeldaRen.Core.Data
{
    public partial class Members : BaseDataObject, IMembersData
    {
        #region Public Methods
        /// <summary>
        /// To Add member action into database
        /// </summary>
        /// <param name="memberAction"></param>
        /// <returns></returns>
        public bool AddMemberAction(MemberAction memberAction)
        {
            int recordsAffected = 0;

            try
            {
                // Clears the parameters left by any earlier call on this instance; without it the
                // procedure would receive stale values alongside the new ones.
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberAction.MemberId);
                SetInputParameter("@ActionDate", SqlDbType.DateTime, memberAction.ActionDate);
                // RaisedDate is stamped with the local clock of the machine running this code,
                // while ActionDate comes from the caller's object.
                SetInputParameter("@RaisedDate", SqlDbType.DateTime, DateTime.Now);
                // A fixed 0 is sent for the WriteToEventLog bit on every call.
                SetInputParameter("@WriteToEventLog", SqlDbType.Bit, 0);
                SetInputParameter("@SiteIDToLog", SqlDbType.VarChar, memberAction.SiteID);
                SetInputParameter("@ActionTypeSelection", SqlDbType.VarChar, memberAction.ActionTypeSelection);
                SetInputParameter("@ActionTypeId", SqlDbType.Int, memberAction.ActionType);
                SetInputParameter("@UserIDToLog", SqlDbType.VarChar, memberAction.UserID);

                // The output parameter must be registered before the procedure runs so that its
                // value can be read back after execution.
                SqlParameter outputParameter = SetOutputParameter("@ActionId", SqlDbType.Int);

                recordsAffected = ExecuteNonQuery("GCUSP_AddMemberAction");

                // The new id is copied into the caller's object only when the procedure returned a
                // non-null value; otherwise ActionID keeps whatever it held before.
                if (outputParameter != null && outputParameter.Value != null && outputParameter.Value != DBNull.Value)
                {
                    memberAction.ActionID = Convert.ToInt32(outputParameter.Value);
                }
            }
            catch (Exception ex)
            {
                // Rethrows as a plain Exception that carries the original message and inner
                // exception, so callers cannot catch by the original exception type.
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                // Runs whether the call succeeded or threw, so the connection used by the execute
                // call is closed on both paths.
                CloseConnection();
            }

            // True only when the procedure reports at least one affected row; a count of 0 or -1
            // gives false.
            return (recordsAffected > 0);
        }
        
        /// <summary>
        /// To Add Action Additional Info
        /// </summary>
        /// <param name="actionId"></param>
        /// <param name="associationType"></param>
        /// <param name="additionalInfo"></param>
        /// <returns></returns>
        public bool AddMemberActionAdditionalInfo(int actionId, AssociationType associationType, string additionalInfo)
        {
            // Expects an action id, such as the one AddMemberAction writes back into
            // MemberAction.ActionID; the association type enum is sent as an Int parameter.
            ResetParameters();

            SetInputParameter("@ActionId", SqlDbType.Int, actionId);
            SetInputParameter("@AssociationType", SqlDbType.Int, associationType);
            SetInputParameter("@AdditionalInfo", SqlDbType.NVarChar, additionalInfo);

            int recordsAffected = ExecuteNonQuery("GCUSP_SaveMembersActionsAssociations");

            return (recordsAffected > 0);
        }

        /// <summary>
        /// To Remove Change Membership details 
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="actionID"></param>
        /// <param name="bpmConfigID"></param>
        /// <returns></returns>
        public bool RemoveChangeMembershipDetails(int memberID, int actionID, int bpmConfigID)
        {
            int affectedRows = 0;

            try
            {
                ResetParameters();

                SetInputParameter("@MemberID", SqlDbType.Int, memberID);
                SetInputParameter("@ActionID", SqlDbType.Int, actionID);
                SetInputParameter("@JobConfigID", SqlDbType.Int, bpmConfigID);
                
                // The member id, action id and job configuration id together are passed to the
                // delete procedure, and the result is true when at least one row was affected.
                affectedRows = ExecuteNonQuery("GCUSP_DeleteScheduledChangeMembership");
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }

            return (affectedRows > 0);
        }
        
        /// <summary>
        /// Deletes a member's card through GCUSP_DeleteMemberCard, passing setAsLost to the
        /// procedure as a bit flag, and returns true when any row was affected.
        /// </summary>
        public bool RemoveMemberCard(int memberId, string cardId, bool setAsLost)
        {
            int affectedRows = 0;

            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.VarChar, memberId);
                SetInputParameter("@CardId", SqlDbType.VarChar, cardId);
                SetInputParameter("@SetAsLost", SqlDbType.Bit, setAsLost);

                affectedRows = ExecuteNonQuery("GCUSP_DeleteMemberCard");
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }

            return (affectedRows > 0);
        }

        /// <summary>
        /// Asks GCUSP_CheckCardIdNew about a card id for a member and card type and returns the
        /// ReturnCode column of the first result row as an integer.
        /// </summary>
        public int CheckCardIdInt(int memberId, string cardId, string cardTypeId)
        {
            int returnCode = 0;
            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberId);
                SetInputParameter("@CardId", SqlDbType.NVarChar, cardId);
                SetInputParameter("@CardTypeId", SqlDbType.NVarChar, cardTypeId);
                using (SqlDataReader idr = ExecuteStoredProc("GCUSP_CheckCardIdNew"))
                {
                    // Only the first row is read; with no rows, or a null ReturnCode, the method
                    // returns 0, so a caller cannot tell an empty result from a returned code of
                    // 0.
                    if (idr.Read())
                    {
                        object code = idr["ReturnCode"];
                        if (code != DBNull.Value)
                        {
                            returnCode = Convert.ToInt32(code);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }

            return returnCode;
        }
        
        /// <summary>
        /// Removes the member's address chosen by the addressType string and reports whether any
        /// row was affected.
        /// </summary>
        public bool RemoveMemberAddressDetails(int memberId, string addressType)
        {
            int affectedRows = 0;

            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberId);
                SetInputParameter("@AddressType", SqlDbType.VarChar, addressType);
                affectedRows = ExecuteNonQuery("GCUSP_RemoveMemberAddressDetails");
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }

            return (affectedRows > 0);
        }

        /// <summary>Sets the member address as main.</summary>
        /// <param name="memberId">memberId</param>
        /// <param name="homeOrWork">0 - Home, 2 - work</param>
        /// <returns></returns>
        public bool SetMemberAddressAsMain(int memberId, byte? homeOrWork)
        {
            int affectedRows = 0;

            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberId);
                // The nullable byte is passed straight through as a TinyInt, with the home and
                // work values described above.
                SetInputParameter("@IsMain", SqlDbType.TinyInt, homeOrWork);
                affectedRows = ExecuteNonQuery("GCUSP_SetMemberAddressAsMain");
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }

            return (affectedRows > 0);
        }




        /// <summary>Get Member's User Field data using Screen ProfileId</summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="screenProfileId">Screen Profile Id</param>
        /// <returns></returns>
        public List<ExtendedUserFieldDetails> GetUserFieldsDataWithGrouping(int memberId, string screenProfileId)
        {
            List<ExtendedUserFieldDetails> userFields = null;

            try
            {
                ResetParameters();

                SetInputParameter("@MemberID", SqlDbType.Int, memberId);
                SetInputParameter("@ScreenProfileID", SqlDbType.NVarChar, screenProfileId);
                
                using (SqlDataReader idr = ExecuteStoredProc("GCUSP_GetUserFieldsDataWithGrouping"))
                {
                    // The list is created only after the reader opens, so a successful call with
                    // no rows returns an empty list rather than null.
                    userFields = new List<ExtendedUserFieldDetails>();
                    while (idr.Read())
                    {
                        ExtendedUserFieldDetails euf = new ExtendedUserFieldDetails();
                        // Column names come from the class's ProfileId, SectionId and related
                        // members; nullable numeric columns are checked against DBNull before
                        // conversion, while ToString turns a DBNull text column into an empty
                        // string.
                        euf.ProfileId = idr[ProfileId].ToString();
                        if (idr[SectionId] != DBNull.Value)
                        {
                            euf.SectionId = Convert.ToInt32(idr[SectionId].ToString());
                        }
                        euf.SectionName = idr[SectionName].ToString();
                        euf.Description = idr[UserFieldName].ToString();
                        if (idr[TypeInd] != DBNull.Value)
                        {
                            // The stored integer becomes a UserFieldTypeInd by a direct cast; for
                            // example, a stored 2 becomes the enum member whose value is 2.
                            euf.TypeInd = (Constants.UserFieldTypeInd)Convert.ToInt32(idr[TypeInd].ToString());
                        }
                        if (idr[UserFieldId] != DBNull.Value)
                        {
                            euf.UserFieldId = Convert.ToInt32(idr[UserFieldId].ToString());
                        }
                        
                        euf.UserFieldValue = idr[UserFieldValue].ToString();
                        euf.CSVForOption = idr[OptionsCSV].ToString();
                        // Convert.ToString also maps DBNull to an empty string, which matches the
                        // ToString calls above.
                        euf.UserFieldDisplayText = Convert.ToString(idr[UserFieldDisplayText]);
                        // SortOrder is set only when the UserFieldId column is not null; otherwise
                        // it keeps its default value.
                        if(idr[UserFieldId] != DBNull.Value)
                        euf.SortOrder = Convert.ToInt32(idr[UserFieldSortOrder]);
                        
                        
                        userFields.Add(euf);
                    }
                }
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }
            return userFields;
        }

        /// <summary>Updates account status</summary>
        /// <param name="memberId">Member Id</param>
        /// <param name="kioskAccountLocked">Kiosk Account Locked</param>
        /// <param name="webAccountLocked">Web Account Locked</param>
        /// <returns>Returns True/False</returns>
        public bool UpdateOnlineAccountsStatus(int memberId,bool? kioskAccountLocked, bool? webAccountLocked)
        {
            int rowsAffected = 0;

            // With neither flag supplied there is nothing to send, so the method returns true
            // without touching the database.
            if(!kioskAccountLocked.HasValue && !webAccountLocked.HasValue)
                return true;

            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberId);
                // Only the supplied flags become parameters; for example, kiosk true and web null
                // sends @MemberId and @KioskAccountLocked = 1 and adds no @WebAccountLocked
                // parameter.
                if(kioskAccountLocked.HasValue)
                    SetInputParameter("@KioskAccountLocked", SqlDbType.Bit, kioskAccountLocked.Value);
                if (webAccountLocked.HasValue)
                    SetInputParameter("@WebAccountLocked", SqlDbType.Bit, webAccountLocked.Value);

                rowsAffected = ExecuteNonQuery("GCUSP_UpdateOnlineAccountsStatus");
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }

            return (rowsAffected > 0);
        }
        
        /// <summary>
        /// Sends a points value for the member to GCUSP_UpdateMemberLoyaltyPoints and returns the
        /// LoyaltyPoints column of the first row that the procedure returns.
        /// </summary>
        public int UpdateLoyaltyPoints(int memberId, int loyaltyPoints)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberId);
                SetInputParameter("@LoyaltyPoints", SqlDbType.Int, loyaltyPoints);

                DataTable dt = ExecuteDataTable("GCUSP_UpdateMemberLoyaltyPoints", System.Data.CommandType.StoredProcedure);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return Convert.ToInt32(dt.Rows[0][LoyaltyPoints]);
                }

                // A null or empty result table yields 0, the same value as a returned balance of
                // zero.
                return 0;
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }
            
        }

        public int UpdateLoyaltyPoints(int memberId, int loyaltyPoints, bool overrideExistingValue)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@MemberId", SqlDbType.Int, memberId);
                SetInputParameter("@LoyaltyPoints", SqlDbType.Int, loyaltyPoints);
                SetInputParameter("@Override", SqlDbType.Bit, overrideExistingValue);

                DataTable dt = ExecuteDataTable("GCUSP_UpdateMemberLoyaltyPoints", System.Data.CommandType.StoredProcedure);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return Convert.ToInt32(dt.Rows[0][LoyaltyPoints]);
                }

                return 0;
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }

        }

        #region Member Relations

        /// <summary>Get Member's Relation Data excluding Corporates</summary>
        /// <param name="memberId">Member Id</param>
        /// <returns>Returns DataTable</returns>
        public DataTable GetMemberRelationListExcludeCorporates(int memberId)
        {
            // The relation reads have no try block, so their exceptions reach the caller without
            // being wrapped.
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, Convert.ToInt32(memberId));
            DataTable results = ExecuteDataTable("GCUSP_GetMemberRelation_ExcludingCorporates",
                    System.Data.CommandType.StoredProcedure);

            return results;
        }

        /// <summary>Get Member's Corporate Data</summary>
        /// <param name="memberId">Member Id</param>
        /// <returns>Returns DataTable</returns>
        public DataTable GetMemberRelationListOnlyCorporates(int memberId)
        {

            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, Convert.ToInt32(memberId));
            DataTable results = ExecuteDataTable("GCUSP_GetMemberRelation_OnlyCorporates",
                    System.Data.CommandType.StoredProcedure);

            return results;
        }

        /// <summary>Get Member's Relation Data</summary>
        /// <param name="memberId">Member Id</param>
        /// <returns>Returns DataSet</returns>
        public DataSet GetMemberRelationListAll(int memberId)
        {
            
            ResetParameters();
            SetInputParameter("@MemberId", SqlDbType.Int, Convert.ToInt32(memberId));
            // Returns the whole DataSet, so each result set the procedure produces reaches the
            // caller as its own table.
            DataSet results = ExecuteDataSet("GCUSP_GetMemberRelation_All");

            return results;
        }

        #endregion
        #endregion
        /// <summary>
        /// To check whether members are linked or not
        /// </summary>
        /// <param name="memberId1">first memberId</param>
        /// <param name="memberId2">second memberId</param>
        /// <returns>true if two members are linked</returns>
        public bool AreMembersLinked(int memberId1,int memberId2)
        {
            // Defaults to false, which is the answer when the procedure yields no row.
            bool result = false;
            ResetParameters();

            SetInputParameter("@Member1", SqlDbType.Int, memberId1);
            SetInputParameter("@Member2", SqlDbType.Int, memberId2);
            

            SqlDataReader sdr = ExecuteStoredProc("GCUSP_AreMembersLinked");
            if (sdr.Read())
            {
                // The members count as linked only when the Linked column converts to exactly 1;
                // any other number gives false.
                result = Convert.ToInt32(sdr["Linked"]) == 1;
            }
            sdr.Close();

            return result;            
        }

        /// <summary>
        /// Reads every CommunicationHistory row for the member that was sent strictly after
        /// startDate and maps each row to a CorrespondenceEmail.
        /// </summary>
        public List<CorrespondenceEmail> GetCorrespondenceEmailsByMemberId(DateTime startDate, int memberId)
        {
            ResetParameters();

            List<CorrespondenceEmail> correspondenceEmails = new List<CorrespondenceEmail>();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@StartDate", SqlDbType.DateTime, startDate);

            // Member id and start date are bound through the @MemberID and @StartDate parameters
            // set above; because the comparison is strict, a row sent exactly at startDate is
            // excluded.
            string sql = "SELECT * FROM [dbo].CommunicationHistory WHERE MemberID = @MemberID AND DateSentUTC > @StartDate";

            using (var reader = ExecuteCommand(sql))
            {
                while (reader.Read())
                {
                    // Numeric and date columns are converted directly, so a DBNull in one of them
                    // throws, while Convert.ToString turns a DBNull text column into an empty
                    // string.
                    var record = new CorrespondenceEmail
                    {
                        ID = Convert.ToInt32(reader["ID"]),
                        CommunicationType = Convert.ToInt32(reader["CommunicationType"]),
                        ApplicationId = Convert.ToInt32(reader["ApplicationID"]), 
                        DateSentUtc = Convert.ToDateTime(reader["DateSentUTC"]),
                        From = Convert.ToString(reader["From"]),
                        Recipient = Convert.ToString(reader["Recipient"]), 
                        Subject = Convert.ToString(reader["Subject"]), 
                        MessageBody = Convert.ToString(reader["MessageBody"]), 
                        Status = Convert.ToInt16(reader["Status"]), 
                        ReferenceText = Convert.ToString(reader["ReferenceText"]), 
                        MemberId = Convert.ToInt32(reader["MemberID"])
                    };

                    correspondenceEmails.Add(record);
                }

            }

            return correspondenceEmails;
        }

        /// <summary>
        /// Loads a single CommunicationHistory row by its ID.
        /// </summary>
        public CorrespondenceEmail GetMemberCorrespondenceEmailById(int correspondenceEmailId)
        {
            ResetParameters();

            // Starts with an empty object, so an id with no match returns a blank
            // CorrespondenceEmail rather than null, and callers must check its fields.
            CorrespondenceEmail correspondenceEmail = new CorrespondenceEmail();

            SetInputParameter("@ID", SqlDbType.Int, correspondenceEmailId);

            string sql = "SELECT * FROM [dbo].CommunicationHistory WHERE ID = @ID";

            using (var reader = ExecuteCommand(sql))
            {
                while (reader.Read())
                {
                    var record = new CorrespondenceEmail
                    {
                        ID = Convert.ToInt32(reader["ID"]),
                        CommunicationType = Convert.ToInt32(reader["CommunicationType"]),
                        ApplicationId = Convert.ToInt32(reader["ApplicationID"]),
                        DateSentUtc = Convert.ToDateTime(reader["DateSentUTC"]),
                        From = Convert.ToString(reader["From"]),
                        Recipient = Convert.ToString(reader["Recipient"]),
                        Subject = Convert.ToString(reader["Subject"]),
                        MessageBody = Convert.ToString(reader["MessageBody"]),
                        Status = Convert.ToInt16(reader["Status"]),
                        ReferenceText = Convert.ToString(reader["ReferenceText"]),
                        MemberId = Convert.ToInt32(reader["MemberID"])
                    };

                    // If several rows match, each one overwrites the previous one and the last row
                    // read is returned.
                    correspondenceEmail = record;
                }

            }

            return correspondenceEmail;
        }


        /// <summary>
        /// Checks existence by selecting a constant 1 for the given member id.
        /// </summary>
        public bool VerifyMemberExists(int memberId)
        {

            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.NVarChar, memberId);
            string sql = "SELECT 1 FROM [dbo].Members WHERE ID = @MemberId";

            using (var reader = ExecuteCommand(sql))
	        {
                // HasRows is read before the using block disposes the reader, so the result is
                // true when at least one matching row exists.
                return reader.HasRows;
	        }
        }




        /// <summary>Gets the list of all members security details in a Member Site.</summary>
        /// <param name="siteId">A Member Site (Not a Satellite Site/Store)</param>
        /// <returns></returns>
        public List<MemberSecurityDetails> GetMembersSecurityDetails(string siteId)
        {
            List<MemberSecurityDetails> memberDetails = new List<MemberSecurityDetails>();

            ResetParameters();

            // Sends the site id as an NVarChar of length 15, maps each returned row through
            // ReadDataReaderForMemberSecurityDetails, and closes the reader after the last row.
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteId);
            SqlDataReader sdr = ExecuteStoredProc("GCUSP_GetMembersSecurityDetail");

            while(sdr.Read())
            {
                memberDetails.Add(ReadDataReaderForMemberSecurityDetails(sdr));
            }
            sdr.Close();

            return memberDetails;
        }

        /// <summary>
        /// Maps one reader row through the class's MemberId, Pin and Password column-name members;
        /// a null PIN or password becomes an empty string.
        /// </summary>
        private MemberSecurityDetails ReadDataReaderForMemberSecurityDetails(SqlDataReader dr)
        {
            MemberSecurityDetails msd = new MemberSecurityDetails
            {
                MemberId = Convert.ToInt32(dr[MemberId]),
                Pin = Convert.ToString(dr[Pin]),
                Password = Convert.ToString(dr[Password])
            };

            return msd;
        }

        /// <summary>Updates the member credentials in which encrypted credentials are also copied in a different column.
        /// This call performs task for a Member Site only (not for Satellite Sites).</summary>
        /// <param name="siteId">This must a Member Site, not a Satellite Site.</param>
        /// <param name="credentialType">Please choose a CredentialType from ConstMembers.</param>
        /// <param name="userId">Calling User Id, used for writing in EventLogs</param>
        /// <param name="pcId">Calling Work Station Id, used for writing in EventLogs</param>
        /// <returns>CredentialsUpdated transport object containing result</returns>
        public CredentialsUpdated UpdateMemberCredentialsForStrongPasswords(string siteId, Constants.Members.CredentialType credentialType, string userId, int pcId)
        {
            // Drives the credential upgrade for one site: reads the current security details,
            // keeps those holding a credential of the chosen type, hashes and stores them, then
            // reports how many were processed.
            CredentialsUpdated updated = new CredentialsUpdated();

            // The reads and updates run through a new Members instance, not through this one.
            Members members = new Members();
            List<MemberSecurityDetails> memberDetails = members.GetMembersSecurityDetails(siteId);
            // For Pin, blank PINs and the value "0" are skipped; for Password, only blank
            // passwords are skipped. For example, rows with PINs "1234", "" and "0" leave one row
            // to hash.
            List<MemberSecurityDetails> detailsToUpdate = (credentialType == Constants.Members.CredentialType.Pin)
                ? memberDetails.Where(m => !string.IsNullOrEmpty(m.Pin) && m.Pin != "0").ToList()
                : memberDetails.Where(m => !string.IsNullOrEmpty(m.Password)).ToList();

            int updatedCount = members.UpdateMembersSecurityDetails(detailsToUpdate, credentialType, siteId, userId, pcId);
            updated.RecordsUpdated = updatedCount;
            int totalCount = detailsToUpdate.Count;

            // updatedCount also includes the rows touched by the site-wide reset, so it can exceed
            // the filtered count, and TotalRecords takes the larger value. If 1200 rows pass the
            // filter, 500 are hashed before the time limit and the reset touches 0 rows, the
            // result is 500 of 1200; if all 1200 are hashed and the reset touches 1200, it is 2400
            // of 2400.
            updated.TotalRecords = (totalCount > updatedCount) ? totalCount : updatedCount;
            return updated;
        }

        /// <summary>
        /// Hashes each member's chosen credential and stores its hash and salt one member at a
        /// time, writing an event log entry for each. It returns that count plus the rows affected
        /// by the site reset procedure.
        /// </summary>
        private int UpdateMembersSecurityDetails(List<MemberSecurityDetails> memberDetails, Constants.Members.CredentialType credentialType, string siteId, string userId, int pcId)
        {
            int updatedCount = 0;
            // Start time for the time budget that is checked inside the loop.
            DateTime start = DateTime.Now;

            if (memberDetails != null && memberDetails.Count > 0)
            {
                // The event log writer is built on this object, and every entry written in this
                // run uses the same eventId.
                EventLog el = new EventLog(this);
                int eventId = 203;

                foreach(MemberSecurityDetails msd in memberDetails)
                {
                    //Hash the old Pin or Password.
                    Bcrypt.PasswordHashResult encryptedCredentials = Bcrypt.HashPassword((credentialType == Constants.Members.CredentialType.Pin) ? msd.Pin : msd.Password);

                    // The parameters are reset on every pass because each member's update reuses
                    // the same parameter set.
                    ResetParameters();
                    SetInputParameter("@MemberID", SqlDbType.NVarChar, 50, msd.MemberId);
                    SetInputParameter("@SecurePassword", SqlDbType.NVarChar, 128, encryptedCredentials.Hash);
                    SetInputParameter("@SecurePasswordSalt", SqlDbType.NVarChar, encryptedCredentials.Salt);

                    // updatedCount counts the loop passes that reach this call, not the row counts
                    // the procedure reports.
                    ExecuteNonQuery("GCUSP_UpdateMemberSecurityDetails");

                    el.WriteEventLog("HO", eventId, userId, pcId, msd.MemberId, 0, "PIN/Password is made secured via Perform Encryption Process", "Members", string.Empty, string.Empty, string.Empty);

                    updatedCount++;

                    //Every 500 members, we check the time whether we have some time for further updates.
                    //If we cannot perform certain number of updates within allowed time (20 minutes), 
                    //then we exit and allow the outside calling method to try again within some time,
                    //which will be calculated on the basis of remaining records and how quickly webservice is responding.
                    if (updatedCount % 500 == 0)
                    {
                        // Elapsed time is checked only at multiples of 500, so a run can pass 20
                        // minutes before it stops. If the first 500 updates take 21 minutes the
                        // loop stops there; if they take 19 minutes it continues to 1000 before
                        // checking again.
                        if (DateTime.Now.Subtract(start).TotalMinutes > 20)                            
                            break;
                    }
                }
            }

            // Runs after the loop, whether the loop finished or stopped early, and also when the
            // list was null or empty; the rows it affects are added to the returned count.
            ResetParameters();
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, siteId);
            updatedCount += ExecuteNonQuery("GCUSP_ResetMembersCredentialsForSite");

            return updatedCount;
        }


        /// <summary>
        /// Loads every consent record of the member and maps the trimmed Agency and Channel codes
        /// to CampaignId and ChannelId.
        /// </summary>
        public List<MemberConsent> GetMemberConsent(int memberId)
        {
            List<MemberConsent> consents = new List<MemberConsent>();

            ResetParameters();
            SetInputParameter("@MemberID",SqlDbType.Int,Convert.ToInt32(memberId));
            

            DataTable dt = ExecuteDataTable("GCUSP_GetAllMemberConsent",System.Data.CommandType.StoredProcedure);

            if (dt != null || dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // ExpiryDate and CaptureDate are converted directly, so a null date throws,
                    // while a null Member_DocumentId becomes 0.
                    consents.Add(new MemberConsent() {
                        MemberID =Convert.ToInt32(dr["MemberID"]),
                        CampaignId = Convert.ToString(dr["Agency"]).Trim(),
                        CampaignName = Convert.ToString(dr["AgencyName"]),

                        ChannelId = Convert.ToString(dr["Channel"]).Trim(),
                        ChannelName = Convert.ToString(dr["ChannelName"]),

                        GuardianName = Convert.ToString(dr["GuardianName"]),

                        ExpiryDate = Convert.ToDateTime(dr["ExpiryDate"]),
                        CaptureDate = Convert.ToDateTime(dr["CaptureDate"]),
                        MemberDocumentId = !dr.IsNull("Member_DocumentId") ? Convert.ToInt32(dr["Member_DocumentId"]) : 0
                    });
                }
            }

            return consents;
 
        }
     
        /// <summary>
        /// Update existing records and Insert new record as per the data provided
        /// </summary>
        /// <param name="data">Consent Request Wrapper</param>
        public void SetMemberConsent(ConsentDetailsWrapper data)
        {
            try
            {
                // The consent request is logged before any database work, so a logged request may
                // not have been applied if the procedure then fails.
                LogConsentUpdate(data, true, true);
                ResetParameters();

                // GetXml serializes the whole wrapper into one NVarChar parameter, so the
                // procedure receives every update and insert in a single call.
                SetInputParameter("@XMLText", SqlDbType.NVarChar, GetXml(data));

                DataTable dt = ExecuteDataTable("GCUSP_Set_Member_Consent_XML", System.Data.CommandType.StoredProcedure);
            }
            catch (Exception ex)
            {
                throw (new Exception(ex.Message, ex.InnerException));
            }
            finally
            {
                CloseConnection();
            }
        }
    }
    
               
}
