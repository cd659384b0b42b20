/*
 * Reads and writes member records through stored procedures and plain SQL text, and masks bank,
 * card and IBAN numbers before returning them. Every method that talks to the database first
 * clears the shared parameter set held by the base object, then adds its own named parameters,
 * then runs one command. It then turns the scalar, reader or table result into a bool, id, date or
 * list. Parameter names and types must match what each procedure expects, because they are sent by
 * name. UpdateMemberUserFields is the one method that wraps its statements in a transaction. The
 * bank-detail reader relies on the private masking helpers further down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.LoyaltyLink.BusinessObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.MemberReference;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// This is the data class for the member object responsible of all the member-related transactions
    /// </summary>
    public partial class Members : BaseDataObject, IMembersData
    {

        /// <summary>
        /// Asks GCUSP_CheckMember whether a member matches the given name, birth date and statuses,
        /// and returns true for any scalar result whose text is not "0". Errors are rewrapped and
        /// the connection is always closed.
        /// </summary>
        public bool CheckMember(string firstname, string surname, DateTime birthDate, List<string> memberStatuses)
        {
            try
            {
                // Stays false unless the procedure returns something other than "0", so a result
                // of "0" means no match.
                bool result = false;
                // Clears parameters left over from an earlier call on this object, so only the
                // four below are sent.
                ResetParameters();
                //Setup the input parameters on the query
                SetInputParameter("@firstname", SqlDbType.VarChar, firstname);
                SetInputParameter("@surname", SqlDbType.VarChar, surname);
                SetInputParameter("@birthDate", SqlDbType.DateTime, birthDate);
                // The statuses are joined into one comma-separated string, for example
                // ["A","B","C"] becomes "A,B,C". Aggregate throws InvalidOperationException on an
                // empty list, which the catch below rewraps.
                SetInputParameter("@status", SqlDbType.VarChar, memberStatuses.Aggregate((a, b) => a += "," + b));

                //Execute the procedure
                object value = ExecuteScalar("GCUSP_CheckMember");

                // A null scalar would make ToString throw here, and that also ends in the
                // rewrapped exception.
                if (value.ToString() != "0")
                    result = true;
                return result;
            }
            catch (Exception ex)
            {
                // Callers receive a plain Exception carrying the original message and the original
                // inner exception, not the original exception type or its stack trace.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // Runs on both the success and the failure path, so the connection is released
                // even when the query or the status join throws.
                CloseConnection();
            }
        }

        /// <summary>
        /// Returns the date of the last Downgrade or null if none exists
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public DateTime? GetDateOfLastDowngrade(int memberId)
        {
            // Parameters are reset first, so none left over from an earlier call on this object
            // are sent.
            ResetParameters();
            // The procedure is keyed on the member id only.
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            // Only the first row is read; any further rows are ignored.
            SqlDataReader dr = ExecuteStoredProc("GCUSP_GetMembershipDowngradeDate");
            if (dr.Read())
            {
                // A DBNull in DowngradeDate makes Convert.ToDateTime throw InvalidCastException,
                // so the procedure must return either a dated row or no row at all.
                DateTime downgradeDate = Convert.ToDateTime(dr["DowngradeDate"]);
                // The reader is closed before returning, so the connection is not left with an
                // open reader.
                dr.Close();
                return downgradeDate;
            }
            else
            {
                dr.Close();
                // No row means the member has never been downgraded.
                return null;
            }           
        }

        /// <summary>
        /// Create a new member with the given attributes.
        /// </summary>
        /// <param name="newMember"> The member entity to insert.</param>
        /// <returns> The newwly created member record's Id.</returns>
        public int CallCreateMemberBase(Member newMember, string appId)
        {            
            // Clears earlier parameters before the long list below is built, so that no name is
            // sent twice.
            ResetParameters();
            // Replace any single quotes with a backtick as this breaks the db query
            string firstNames = string.Empty;
            // An apostrophe becomes a backtick, for example "O'Neil" becomes "O`Neil". A null or
            // empty name becomes an empty string rather than null.
            firstNames = ReplaceApostrophe(newMember.FirstNames, "`");

            string lastName = string.Empty;
            lastName = ReplaceApostrophe(newMember.LastName, "`");

            string salutation = string.Empty;
            salutation = ReplaceApostrophe(newMember.Salutation, "`");

            // The names are matched to the procedure's parameters, so they must be kept in step
            // with GCUSP_CreateMemberBase if the procedure changes.
            SetInputParameter("@firstnames", SqlDbType.VarChar, firstNames);
            SetInputParameter("@LastName", SqlDbType.VarChar, lastName);
            SetInputParameter("@birthDate", SqlDbType.DateTime, newMember.BirthDate);
            SetInputParameter("@IgnoreCorporateSubsInd", SqlDbType.TinyInt, newMember.CorporateDetails.IgnoreCorporateSubsInd);
            SetInputParameter("@KioskLoginAttempts", SqlDbType.Int, newMember.ConnectAndKiosk.KioskLoginAttempts);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, newMember.SiteID);
            SetInputParameter("@StatusID", SqlDbType.NVarChar, newMember.StatusID);
            SetInputParameter("@WebLoginAttempts", SqlDbType.Int, newMember.ConnectAndKiosk.WebLoginAttempts);
            SetInputParameter("@CardID", SqlDbType.NVarChar, newMember.CardID);
            SetInputParameter("@LoyaltyPoints", SqlDbType.Int, newMember.LoyaltyPoints);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, newMember.PriceLevelID);
            SetInputParameter("@Salutation", SqlDbType.NVarChar, salutation);
            SetInputParameter("@TitleID", SqlDbType.NVarChar, newMember.TitleID);
            SetInputParameter("@StatusDate", SqlDbType.DateTime, newMember.History.StatusDate);
            SetInputParameter("@CorporateContactInd", SqlDbType.TinyInt, newMember.CorporateDetails.CorporateContactInd);
            SetInputParameter("@CorporateID", SqlDbType.Int, newMember.CorporateDetails.CorporateID);
            SetInputParameter("@CorporatePrimaryContactInd", SqlDbType.NVarChar, newMember.CorporateDetails.CorporatePrimaryContactInd);
            SetInputParameter("@InheritCCWorkAddress", SqlDbType.NVarChar, newMember.CorporateDetails.InheritCCWorkAddress);
            SetInputParameter("@LoginID", SqlDbType.NVarChar, newMember.ConnectAndKiosk.LoginID);
            SetInputParameter("@Password", SqlDbType.NVarChar, newMember.ConnectAndKiosk.Password);
            SetInputParameter("@PIN", SqlDbType.SmallInt, newMember.ConnectAndKiosk.PIN);
            SetInputParameter("@AddedDate", SqlDbType.DateTime, newMember.History.AddedDate);
            SetInputParameter("@DateTimeChanged", SqlDbType.DateTime, newMember.History.DateTimeChanged);
            SetInputParameter("@FirstBookingDateTime", SqlDbType.DateTime, newMember.History.FirstBookingDateTime);
            SetInputParameter("@JoinDate", SqlDbType.DateTime, newMember.History.JoinDate);
            // UserID is the only parameter in this method given an explicit size, 15.
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, newMember.History.UserID);
            SetInputParameter("@EmailsForMktgInd", SqlDbType.TinyInt, newMember.MembersPreferences.EmailsForMktgInd);
            SetInputParameter("@FaxForMktgInd", SqlDbType.TinyInt, newMember.MembersPreferences.FaxForMktgInd);
            SetInputParameter("@MailsForMktgInd", SqlDbType.TinyInt, newMember.MembersPreferences.MailsForMktgInd);
            SetInputParameter("@SMSForMktgInd", SqlDbType.TinyInt, newMember.MembersPreferences.SMSForMktgInd);
            SetInputParameter("@TelephonesForMktgInd", SqlDbType.TinyInt, newMember.MembersPreferences.TelephonesForMktgInd);
            SetInputParameter("@ThirdPartyMktgInd", SqlDbType.TinyInt, newMember.MembersPreferences.ThirdPartyMktgInd);
            SetInputParameter("@HomeCountry", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeCountry);
            SetInputParameter("@HomeEmail", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeEmail);
            SetInputParameter("@HomeFax", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeFax);
            SetInputParameter("@HomeLocality", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeLocality);
            SetInputParameter("@HomePostCode", SqlDbType.NVarChar, newMember.HomeContactDetails.HomePostCode);
            SetInputParameter("@HomeProperty", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeProperty);
            SetInputParameter("@HomeRegion", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeRegion);
            SetInputParameter("@HomeStreet", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeStreet);
            SetInputParameter("@HomeTelephone", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeTelephone);
            SetInputParameter("@HomeTelephoneTAPI", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeTelephoneTAPI);
            SetInputParameter("@HomeTown", SqlDbType.NVarChar, newMember.HomeContactDetails.HomeTown);
            SetInputParameter("@InheritHomeAddress", SqlDbType.NVarChar, newMember.HomeContactDetails.InheritHomeAddress);
            SetInputParameter("@MobileTelephone", SqlDbType.NVarChar, newMember.HomeContactDetails.MobileTelephone);
            SetInputParameter("@MobileTelephoneTAPI", SqlDbType.NVarChar, newMember.HomeContactDetails.MobileTelephoneTAPI);
            SetInputParameter("@InheritWorkAddress", SqlDbType.NVarChar, newMember.WorkContactDetails.InheritWorkAddress);
            SetInputParameter("@WorkCompany", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkCompany);
            SetInputParameter("@WorkCountry", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkCountry);
            SetInputParameter("@WorkDepartment", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkDepartment);
            SetInputParameter("@WorkEmail", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkEmail);
            SetInputParameter("@WorkFax", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkFax);
            SetInputParameter("@WorkJobTitle", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkJobTitle);
            SetInputParameter("@WorkLocality", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkLocality);
            SetInputParameter("@WorkPostCode", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkPostCode);
            SetInputParameter("@WorkProperty", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkProperty);
            SetInputParameter("@WorkRegion", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkRegion);
            SetInputParameter("@WorkStreet", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkStreet);
            SetInputParameter("@WorkTelephone", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkTelephone);
            SetInputParameter("@WorkTelephoneExtension", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkTelephoneExtension);
            SetInputParameter("@WorkTelephoneTAPI", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkTelephoneTAPI);
            SetInputParameter("@WorkTown", SqlDbType.NVarChar, newMember.WorkContactDetails.WorkTown);
            SetInputParameter("@CardRequiredInd", SqlDbType.NVarChar, newMember.OtherDetails.CardRequiredInd);
            SetInputParameter("@IgnorePrimarySubsInd", SqlDbType.NVarChar, newMember.OtherDetails.IgnorePrimarySubsInd);
            SetInputParameter("@LinkedTo", SqlDbType.NVarChar, newMember.OtherDetails.LinkedTo);
            SetInputParameter("@PictureTakenInd", SqlDbType.NVarChar, newMember.OtherDetails.PictureTakenInd);
            SetInputParameter("@PreferredLockerID", SqlDbType.NVarChar, newMember.OtherDetails.PreferredLockerID);
            SetInputParameter("@PrimaryAddressInd", SqlDbType.NVarChar, newMember.OtherDetails.PrimaryAddressInd);
            SetInputParameter("@primaryMemberInd", SqlDbType.NVarChar, newMember.OtherDetails.PrimaryMemberInd);
            SetInputParameter("@SmartCardUpdateInd", SqlDbType.NVarChar, newMember.OtherDetails.SmartCardUpdateInd);
            // The calling application's id is passed along with the member fields.
            SetInputParameter("@AppId", SqlDbType.NVarChar, appId);

            // and execute the stored procedure
            object val = ExecuteScalar("GCUSP_CreateMemberBase");

            // return the appropriate value from the query
            if (val != null && val.GetType() != typeof(System.DBNull))
            {
                // The unboxing cast only succeeds when the scalar is a boxed int. Any other
                // numeric type, such as decimal, throws InvalidCastException.
                return (int)val;
            }
            else
            {
                // A null or DBNull scalar is reported as 0, so callers can treat 0 as "no member
                // was created".
                return 0;
            }
        }

        // Gets rid of the ' character, which breaks the db query
        private string ReplaceApostrophe(string name, string characterToReplaceWith = "`")
        {
            // Starts empty, so a null or empty input comes back as "" and callers never receive
            // null.
            string updatedValue = string.Empty;
            if (!string.IsNullOrEmpty(name))
            {
                // Replaces every single quote, not just the first. For example "D'Arcy O'Neil"
                // becomes "D`Arcy O`Neil".
                updatedValue = name.Replace("'", characterToReplaceWith);
            }

            // The result is never null, so the callers' parameters get an empty string for missing
            // names.
            return updatedValue;
        }


        /// <summary>
        /// Sends every editable member field to GCUSP_MembersUpdate. It returns the member's id
        /// when the procedure yields at least one row and 0 when it yields none, so success depends
        /// on a row existing, not on its content.
        /// </summary>
        public int UpdateMember(Member member)
        {
            // Replace any '' characters
            string firstNames = ReplaceApostrophe(member.FirstNames, "`");
            // The same backtick substitution as on create, so a name saved by either path is
            // stored in the same form.
            string lastName = ReplaceApostrophe(member.LastName, "`");
            string salutation = ReplaceApostrophe(member.Salutation, "`");

            // Reset happens after the name conversions and before any parameter is added, so the
            // parameter set holds only this update's values.
            ResetParameters();

            // The member's own id selects the row to update. It is also the value returned on
            // success.
            SetInputParameter("@ID", SqlDbType.Int, member.Id);
            SetInputParameter("@BirthDate", SqlDbType.DateTime, member.BirthDate);
            // Unlike the create path, most text parameters here carry an explicit size, for
            // example 25 for names and 75 for address lines.
            SetInputParameter("@CardID", SqlDbType.NVarChar, 25, member.CardID);  
            SetInputParameter("@CardRequiredInd", SqlDbType.TinyInt, member.OtherDetails.CardRequiredInd);
            SetInputParameter("@FirstNames", SqlDbType.NVarChar, 25, firstNames);
            SetInputParameter("@HomeCountry", SqlDbType.NVarChar, 25, member.HomeContactDetails.HomeCountry);
            SetInputParameter("@HomeEmail", SqlDbType.NVarChar, 50, member.HomeContactDetails.HomeEmail);
            SetInputParameter("@HomeFax", SqlDbType.NVarChar, 50, member.HomeContactDetails.HomeFax);
            SetInputParameter("@HomeLocality", SqlDbType.NVarChar, 75, member.HomeContactDetails.HomeLocality);
            SetInputParameter("@HomePostCode", SqlDbType.NVarChar, 25, member.HomeContactDetails.HomePostCode);
            SetInputParameter("@HomeProperty", SqlDbType.NVarChar, 75, member.HomeContactDetails.HomeProperty);
            SetInputParameter("@HomeRegion", SqlDbType.NVarChar, 75, member.HomeContactDetails.HomeRegion);
            SetInputParameter("@HomeStreet", SqlDbType.NVarChar, 75, member.HomeContactDetails.HomeStreet);
            SetInputParameter("@HomeTelephone", SqlDbType.NVarChar, 50, member.HomeContactDetails.HomeTelephone);
            SetInputParameter("@HomeTelephoneTAPI", SqlDbType.NVarChar, 50, member.HomeContactDetails.HomeTelephoneTAPI);
            SetInputParameter("@HomeTown", SqlDbType.NVarChar, 75, member.HomeContactDetails.HomeTown);
            SetInputParameter("@LastName", SqlDbType.NVarChar, 25, lastName);
            // LinkedTo and the indicator fields are sent as numeric types here, while the create
            // path sends them as NVarChar.
            SetInputParameter("@LinkedTo", SqlDbType.Int, member.OtherDetails.LinkedTo);
            SetInputParameter("@LoyaltyPoints", SqlDbType.Int, member.LoyaltyPoints);
            SetInputParameter("@MobileTelephone", SqlDbType.NVarChar, 50, member.HomeContactDetails.MobileTelephone);
            SetInputParameter("@MobileTelephoneTAPI", SqlDbType.NVarChar, 50, member.HomeContactDetails.MobileTelephoneTAPI);
            SetInputParameter("@PictureTakenInd", SqlDbType.TinyInt, member.OtherDetails.PictureTakenInd);
            SetInputParameter("@PIN", SqlDbType.SmallInt, member.ConnectAndKiosk.PIN);
            SetInputParameter("@PreferredLockerID", SqlDbType.NVarChar, 15, member.OtherDetails.PreferredLockerID);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, 15, member.PriceLevelID);
            SetInputParameter("@PrimaryAddressInd", SqlDbType.TinyInt, member.OtherDetails.PrimaryAddressInd);
            SetInputParameter("@Salutation", SqlDbType.NVarChar, 25, salutation);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, member.SiteID);
            SetInputParameter("@SmartCardUpdateInd", SqlDbType.TinyInt, member.OtherDetails.SmartCardUpdateInd);
            SetInputParameter("@StatusID", SqlDbType.NVarChar, 15, member.StatusID);
            SetInputParameter("@TitleID", SqlDbType.NVarChar, 15, member.TitleID);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, member.History.UserID);
            SetInputParameter("@WorkCompany", SqlDbType.NVarChar, 50, member.WorkContactDetails.WorkCompany);
            SetInputParameter("@WorkCountry", SqlDbType.NVarChar, 25, member.WorkContactDetails.WorkCountry);
            SetInputParameter("@WorkDepartment", SqlDbType.NVarChar, 50, member.WorkContactDetails.WorkDepartment);
            SetInputParameter("@WorkEmail", SqlDbType.NVarChar, 50, member.WorkContactDetails.WorkEmail);
            SetInputParameter("@WorkFax", SqlDbType.NVarChar, 50, member.WorkContactDetails.WorkFax);
            SetInputParameter("@WorkJobTitle", SqlDbType.NVarChar, 50, member.WorkContactDetails.WorkJobTitle);
            SetInputParameter("@WorkLocality", SqlDbType.NVarChar, 75, member.WorkContactDetails.WorkLocality);
            SetInputParameter("@WorkPostCode", SqlDbType.NVarChar, 25, member.WorkContactDetails.WorkPostCode);
            SetInputParameter("@WorkProperty", SqlDbType.NVarChar, 75, member.WorkContactDetails.WorkProperty);
            SetInputParameter("@WorkRegion", SqlDbType.NVarChar, 75, member.WorkContactDetails.WorkRegion);
            SetInputParameter("@WorkStreet", SqlDbType.NVarChar, 75, member.WorkContactDetails.WorkStreet);
            SetInputParameter("@WorkTelephone", SqlDbType.NVarChar, 50, member.WorkContactDetails.WorkTelephone);
            SetInputParameter("@WorkTelephoneExtension", SqlDbType.NVarChar, 25, member.WorkContactDetails.WorkTelephoneExtension);
            SetInputParameter("@WorkTelephoneTAPI", SqlDbType.NVarChar, 50, member.WorkContactDetails.WorkTelephoneTAPI);
            SetInputParameter("@WorkTown", SqlDbType.NVarChar, 75, member.WorkContactDetails.WorkTown);
            SetInputParameter("@CorporateContactInd", SqlDbType.TinyInt, member.CorporateDetails.CorporateContactInd);
            SetInputParameter("@CorporateID", SqlDbType.Int, member.CorporateDetails.CorporateID);
            SetInputParameter("@PrimaryMemberInd", SqlDbType.TinyInt, member.OtherDetails.PrimaryMemberInd);
            SetInputParameter("@IgnorePrimarySubsInd", SqlDbType.TinyInt, member.OtherDetails.IgnorePrimarySubsInd);
            SetInputParameter("@InheritHomeAddress", SqlDbType.NVarChar, 1, member.HomeContactDetails.InheritHomeAddress);
            SetInputParameter("@InheritWorkAddress", SqlDbType.NVarChar, 1, member.WorkContactDetails.InheritWorkAddress);
            SetInputParameter("@CorporatePrimaryContactInd", SqlDbType.TinyInt, member.CorporateDetails.CorporatePrimaryContactInd);
            SetInputParameter("@IgnoreCorporateSubsInd", SqlDbType.TinyInt, member.CorporateDetails.IgnoreCorporateSubsInd);
            SetInputParameter("@InheritCCWorkAddress", SqlDbType.NVarChar, 1, member.CorporateDetails.InheritCCWorkAddress);
            SetInputParameter("@LoginID", SqlDbType.NVarChar, 50, member.ConnectAndKiosk.LoginID);
            SetInputParameter("@JoinDate", SqlDbType.DateTime, member.History.JoinDate);

            // The reader is used only to test for a returned row. No column is read.
            SqlDataReader dr = ExecuteStoredProc("GCUSP_MembersUpdate");
            bool flag = false;

            // A single Read is enough, because any first row counts as success.
            if (dr.Read())
            {
                flag = true;
            }
            // The reader is closed before branching on the result, so it is released on both
            // outcomes.
            dr.Close();

            // Check that the update was successful
            if (flag)
            {
                // Returns the id that was passed in, not a value read from the database.
                return member.Id;
            }
            else
            {
                // 0 tells the caller that no row came back from the update.
                return 0;
            }
        }

        /// <summary>
        /// Replaces all of a member's user fields in one transaction: it deletes every existing
        /// row, then inserts one row per list entry. The result is true after commit and false
        /// after rollback. An empty list leaves the member with no user fields.
        /// </summary>
        public bool UpdateMemberUserFields(int memberId, List<MemberUserField> memberUserFields)
        {
            try
            {
                // The delete and all inserts share this transaction, so a failing insert also
                // undoes the delete.
                StartTransaction();

                ResetParameters();

                SetInputParameter("@memberId", SqlDbType.Int, memberId);

                // A parameterised text command removes the member's existing rows. Its scalar
                // result is discarded.
                ExecuteScalar("Delete From [dbo].MemberUserFields where MemberId = @memberId", CommandType.Text);

                // Clears @memberId from the delete so it is not added a second time in the first
                // insert.
                ResetParameters();

                foreach (var mf in memberUserFields)
                {
                    // @memberId is added again each pass because the reset at the end of the loop
                    // removes it.
                    SetInputParameter("@memberId", SqlDbType.Int, memberId);
                    SetInputParameter("@UserFieldId", SqlDbType.SmallInt, mf.ID);
                    // Each value is sent as NVarChar with size 255.
                    SetInputParameter("@val", SqlDbType.NVarChar, 255, mf.Val);

                    // One insert per entry. Two entries with the same UserFieldId give two
                    // inserts, unless a database constraint rejects the second.
                    ExecuteScalar("Insert Into [dbo].MemberUserFields (MemberId, UserFieldId, Val) VALUES (@memberId, @UserFieldId, @val)", CommandType.Text);

                    // Without this reset the next pass would add the same three parameter names
                    // again.
                    ResetParameters();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a null list making the foreach throw, is logged and then
                // undone. The method reports false instead of throwing.
                AppException.LogError("Error in UpdateMemberUserFields", ex);
                RollbackSqlTransaction();
                CloseConnection();
                // The connection is closed before returning, so the failure path also leaves it
                // released.
                return false;
            }

            // Reached only when the delete and every insert finished without an exception.
            CommitSqlTransaction();
            CloseConnection();

            // True means the commit was reached and the connection closed.
            return true;
        }


        /// <summary>
        /// Sends the six marketing-contact indicators for one member to
        /// GCUSP_MembersPreferencesUpdate. Nothing is returned to the caller.
        /// </summary>
        public void UpdateMemberPreferences(int memberId, MembersPreferences memPreferences)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            SetInputParameter("@EmailsForMktgInd", SqlDbType.TinyInt, memPreferences.EmailsForMktgInd);
            SetInputParameter("@FaxForMktgInd", SqlDbType.TinyInt, memPreferences.FaxForMktgInd);
            SetInputParameter("@MailsForMktgInd", SqlDbType.TinyInt, memPreferences.MailsForMktgInd);
            SetInputParameter("@SMSForMktgInd", SqlDbType.TinyInt, memPreferences.SMSForMktgInd);
            SetInputParameter("@TelephonesForMktgInd", SqlDbType.TinyInt, memPreferences.TelephonesForMktgInd);
            SetInputParameter("@ThirdPartyMktgInd", SqlDbType.TinyInt, memPreferences.ThirdPartyMktgInd);

            //Execute the procedure

            int returnValue = -1;
            // returnValue is passed by reference but not read afterwards, so the procedure's
            // outcome is not checked.
            ExecuteStoredProc("GCUSP_MembersPreferencesUpdate", ref returnValue);
        }


        /// <summary>
        /// Returns the raw table from the card lookup without mapping it. Callers read its columns
        /// themselves.
        /// </summary>
        internal DataTable GetMemberByCardId(string cardId)
        {
            ResetParameters();
            SetInputParameter("@CardID", SqlDbType.NVarChar, cardId);
            // Runs as a stored procedure with @CardID as its only parameter.
            DataTable ret = ExecuteDataTable("GCUSP_RetrieveMemberIDByCardID", CommandType.StoredProcedure);
            return ret;
        }

        /// <summary>
        /// Accessing the account summary of a member.
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="dueDate"></param>
        /// <returns></returns>
        public List<MemberAccountSummary> GetMemberAccountSummary(int memberID, DateTime? dueDate = null)
        {
            // Clears parameters, so a due date from an earlier call is not reused.
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);

            // When no due date is given, the @DueDate parameter is left out entirely rather than
            // sent as a null value.
            if (dueDate != null)
                SetInputParameter("@DueDate", SqlDbType.DateTime, dueDate);

            DataTable dt = ExecuteDataTable("GCUSP_MemberAccountSummary", CommandType.StoredProcedure);

            // Conversion of rows to MemberAccountSummary objects is done by
            // MemberAccountSummaryMap.
            List<MemberAccountSummary> memberAccountSummaryList = MemberAccountSummaryMap.Map(dt);
            return memberAccountSummaryList;
        }

        /// <summary>
        /// Returns at most length characters from the start. For example ("GB29ABCD", 2) gives
        /// "GB", and a string no longer than length comes back whole. A null string throws.
        /// </summary>
        private string GetFirstCharacters(string sourceString, int length)
        {
            if (sourceString.Length <= length)
                return sourceString;
            else
                return sourceString.Substring(0, length);
        }

        /// <summary>
        /// Fixed two-character form of GetFirstCharacters. For example "GB29ABCD" gives "GB".
        /// </summary>
        private string GetFirstTwoCharactersFromString(string sourceString)
        {
            return this.GetFirstCharacters(sourceString, 2);
        }

        /// <summary>
        /// Returns the last lastCharactersLength characters. For example ("12345678", 4) gives
        /// "5678", and a count at or above the string's length returns the whole string.
        /// </summary>
        private string GetLastCharacters(string sourceString, int lastCharactersLength)
        {
            if (lastCharactersLength >= sourceString.Length)
                return sourceString;

            return sourceString.Substring(sourceString.Length - lastCharactersLength);
        }

        /// <summary>
        /// Keeps the first two and last four characters and replaces the rest with asterisks. For
        /// example, a 22-character IBAN gives 2 kept, 16 asterisks and 4 kept.
        /// </summary>
        private string GetIBANMasked(string IBAN)
        {
            StringBuilder maskedValue = new StringBuilder();
            // get first two characters
            string first = this.GetFirstCharacters(IBAN, 2);
            // Get last 4
            string last = this.GetLastCharacters(IBAN, 4);

            maskedValue.Append(first);

            // The number of asterisks is the total length minus the characters kept, here 22 - (2
            // + 4) = 16.
            string maskedChars = GetMaskedCharacters(IBAN.Length, first.Length + last.Length, "*");

            // then get masked version
            if (!string.IsNullOrEmpty(maskedChars))
                maskedValue.Append(maskedChars);

            // The kept tail goes last, so the output has the same length as the input whenever the
            // input is longer than six characters.
            maskedValue.Append(last);

            return maskedValue.ToString();
        }

        /// <summary>
        /// Keeps the first two and last two characters. For example the 8-character "ABCDEFGH"
        /// becomes "AB****GH".
        /// </summary>
        private string GetBICMasked(string BIC)
        {
            StringBuilder maskedValue = new StringBuilder();

            string first = this.GetFirstCharacters(BIC, 2);
            string last = this.GetLastCharacters(BIC, 2);

            maskedValue.Append(first);

            // 8 - (2 + 2) = 4 asterisks for an 8-character value, and 11 - 4 = 7 for an
            // 11-character one.
            string maskedChars = GetMaskedCharacters(BIC.Length, first.Length + last.Length, "*");
            // then get masked version
            if (!string.IsNullOrEmpty(maskedChars))
                maskedValue.Append(maskedChars);


            maskedValue.Append(last);

            return maskedValue.ToString();
        }

        /// <summary>
        /// Builds a run of the mask string whose length is the difference of the two lengths. A
        /// zero or negative difference skips the loop and returns "".
        /// </summary>
        private string GetMaskedCharacters(int originalStringLength, int unMaskedStringLength, string maskedCharacter)
        {
            StringBuilder maskedChars = new StringBuilder();
            // For example 8 - 4 gives 4 mask characters.
            int len = originalStringLength - unMaskedStringLength;

            for (int i = 0; i < len; i++)
            {
                maskedChars.Append(maskedCharacter);
            }

            return maskedChars.ToString();
        }

        /// <summary>
        /// Keeps only the last four characters. For example "12345678" becomes "****5678", and a
        /// value of four or fewer characters is returned unmasked because no asterisks are
        /// produced.
        /// </summary>
        private string GetMaskedAccountNumber(string accountNumber)
        {
            StringBuilder maskedAccountNumber = new StringBuilder();
            // Get last 4
            string last = this.GetLastCharacters(accountNumber, 4);

            // The count excludes only the kept tail, since nothing is kept from the start.
            string maskedChars = GetMaskedCharacters(accountNumber.Length, last.Length, "*");

                // then get masked version
            if (!string.IsNullOrEmpty(maskedChars))
                maskedAccountNumber.Append(maskedChars);

            maskedAccountNumber.Append(last);

            return maskedAccountNumber.ToString();
        }

        /// <summary>
        /// Keeps the last two characters. For example "123456" becomes "****56".
        /// </summary>
        private string GetMaskedSortCode(string sortCode)
        {
            StringBuilder maskedSortCode = new StringBuilder();
            // Get last 2
            string last = this.GetLastCharacters(sortCode, 2);

            string maskedChars = GetMaskedCharacters(sortCode.Length, last.Length, "*");


                // then get masked version
            if (!string.IsNullOrEmpty(maskedChars))
                maskedSortCode.Append(maskedChars);

            maskedSortCode.Append(last);

            return maskedSortCode.ToString();
        }

        /// <summary>
        /// Card numbers follow the account-number rule. For example a 16-digit number becomes 12
        /// asterisks followed by the last four digits.
        /// </summary>
        private string GetCardNumberMasked(string cardNumber)
        {
            return GetMaskedAccountNumber(cardNumber);
        }


        /// <summary>
        /// Retrieve the masked bank account details of a member. GCUSP_GetMemberBankAccountDetails
        /// </summary>
        /// <param name="memberId"></param>
        /// <returns></returns>
        public List<AccountDetailsMasked> GetMemberBankAccountDetails(int memberId)
        {
            // Builds one AccountDetailsMasked per returned row, with the account, sort code, card
            // and IBAN values masked. No rows gives an empty list, never null.
            List<AccountDetailsMasked> resultsList = new List<AccountDetailsMasked>();
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);
            DataTable dt = ExecuteDataTable("GCUSP_GetMemberBankAccountDetails", CommandType.StoredProcedure);
            // A null table or a table with no rows skips the loop, so the empty list is returned.
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    AccountDetailsMasked accountDetailsMasked = new AccountDetailsMasked();
                    // AccName
                    accountDetailsMasked.AccountName = dr["AccName"].ToValue<string>(String.Empty);

                    // Empty values skip masking and stay empty, so the masking helpers never
                    // receive an empty string.
                    string accountNumber = dr["AccNumber"].ToValue<string>(String.Empty);
                    accountDetailsMasked.AccountNumberMasked = !String.IsNullOrEmpty(accountNumber) ? GetMaskedAccountNumber(accountNumber) : String.Empty;

                    // EFTSystemID
                    accountDetailsMasked.EftSystemId = dr["EFTSystemID"].ToValue<int>(0);

                    // EFTSystemDesc
                    accountDetailsMasked.EftSystemDesc = dr["EFTSystemDesc"].ToValue<string>(String.Empty);

                    string sortCode = dr["SortCode"].ToValue<string>(String.Empty);
                    // For example the sort code "123456" is stored as "****56".
                    accountDetailsMasked.SortCodeMasked = !String.IsNullOrEmpty(sortCode) ? GetMaskedSortCode(sortCode) : String.Empty;

                    // Reference
                    accountDetailsMasked.Reference = dr["Reference"].ToValue<string>(String.Empty);

                    // Only set if the eft system id is 13, Credit
                    if (accountDetailsMasked.EftSystemId == 13)
                    {
                        // For system 13 the AccNumber column holds a card number. It is masked
                        // into CardNumberMasked and the account field is cleared, so only one of
                        // the two masked fields is filled.
                        string cardNumber = dr["AccNumber"].ToValue<string>(String.Empty);
                        accountDetailsMasked.CardNumberMasked = !String.IsNullOrEmpty(cardNumber) ? GetCardNumberMasked(cardNumber) : String.Empty;
                        accountDetailsMasked.AccountNumberMasked = string.Empty;
                    }
                    else
                    {
                        // For every other system the card field is empty and the account number
                        // masked above is kept.
                        accountDetailsMasked.CardNumberMasked =string.Empty;                        
                    }

                    // ExpiryDate
                    accountDetailsMasked.ExpiryDate = dr["ExpiryDate"].ToValue<DateTime?>(null);

                    // StartDate
                    accountDetailsMasked.StartDate = dr["StartDate"].ToValue<DateTime?>(null);

                    // IssueNumber
                    int issueNumber = 0;
                    // A null IssueNumber, or one whose text is not a whole number, leaves
                    // IssueNumber at the object's initial value instead of failing the row.
                    if (dr["IssueNumber"] != DBNull.Value)
                    {
                        if (Int32.TryParse(Convert.ToString(dr["IssueNumber"]), out issueNumber))
                        {
                            accountDetailsMasked.IssueNumber = issueNumber;
                        }
                    }

                    // BankCode
                    accountDetailsMasked.BankCode = dr["BankCode"].ToValue<string>(String.Empty);

                    // BIC
                    accountDetailsMasked.BIC = dr["BIC"].ToValue<string>(String.Empty);

                    // IBANMasked
                    string IBAN = dr["IBAN"].ToValue<string>(String.Empty);
                    // For example a 22-character IBAN becomes its first 2 characters, 16 asterisks
                    // and its last 4 characters.
                    accountDetailsMasked.IBANMasked = !String.IsNullOrEmpty(IBAN) ? GetIBANMasked(IBAN) : String.Empty;

                    // SignatureDate
                    accountDetailsMasked.SignatureDate = dr["SignatureDate"].ToValue<DateTime?>(null);

                    // AuddisAction
                    accountDetailsMasked.AuddisAction = (AuddisAction)Convert.ToByte(dr["AuddisAction"]);

                    // A row is added only after all of its columns convert. An AuddisAction value
                    // that is null or outside 0 to 255 makes the Convert.ToByte cast above throw,
                    // which ends the whole call without returning a list.
                    resultsList.Add(accountDetailsMasked);
                }
            }

            // Rows appear in the order the procedure returned them.
            return resultsList;
        }
    }
}
