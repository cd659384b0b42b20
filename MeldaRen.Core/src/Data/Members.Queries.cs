/*
 * Member data access, built on SQL Server stored procedures plus one scalar function. Every method
 * follows the same order: ResetParameters, then SetInputParameter (and sometimes
 * SetOutputParameter), then an Execute call. The Execute call takes no parameter list, so the
 * parameters are held on the instance between those steps, and calls on one instance must run one
 * at a time. Results come back in one of three forms: MemberDetails objects mapped by
 * ReadDataReader, ReadDataReaderWithFewFields or ReadDataTable; a raw DataTable; or a scalar
 * turned into a bool or count. BulkUpdate wraps repeated UpdateMember calls in one transaction,
 * and the paged searches report their total row count through the @TRcount output parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    public partial class Members : BaseDataObject, IMembersData
    {

        #region Public Methods

        #region Commands


        /// <summary>
        /// Update the member
        /// </summary>
        /// <returns>The updated member object</returns>
        public MemberDetails UpdateMember(MemberDetails member)
        {
            // Reset the parameters
            this.ResetParameters();

            // Set the input parameters
            this.SetInputParameter("@ID", SqlDbType.Int, member.MemberId);
            this.SetInputParameter("@BirthDate", SqlDbType.DateTime, member.BirthDate);
            this.SetInputParameter("@CardID", SqlDbType.NVarChar, 25, member.CardId);
            this.SetInputParameter("@CardRequiredInd", SqlDbType.TinyInt, member.CardRequiredInd);
            this.SetInputParameter("@FirstNames", SqlDbType.NVarChar, 25, member.FirstNames);
            this.SetInputParameter("@HomeCountry", SqlDbType.NVarChar, 25, member.HomeCountry);
            this.SetInputParameter("@HomeEmail", SqlDbType.NVarChar, 50, member.HomeEmail);
            this.SetInputParameter("@HomeFax", SqlDbType.NVarChar, 50, member.HomeFax);
            this.SetInputParameter("@HomeLocality", SqlDbType.NVarChar, 75, member.HomeLocality);
            this.SetInputParameter("@HomePostCode", SqlDbType.NVarChar, 25, member.HomePostCode);
            this.SetInputParameter("@HomeProperty", SqlDbType.NVarChar, 75, member.HomeProperty);
            this.SetInputParameter("@HomeRegion", SqlDbType.NVarChar, 75, member.HomeRegion);
            this.SetInputParameter("@HomeStreet", SqlDbType.NVarChar, 75, member.HomeStreet);
            this.SetInputParameter("@HomeTelephone", SqlDbType.NVarChar, 50, member.HomeTelephone);
            this.SetInputParameter("@HomeTelephoneTAPI", SqlDbType.NVarChar, 50, member.HomeTelephoneTAPI);
            this.SetInputParameter("@HomeTown", SqlDbType.NVarChar, 75, member.HomeTown);
            this.SetInputParameter("@LastName", SqlDbType.NVarChar, 25, member.LastName);
            this.SetInputParameter("@LinkedTo", SqlDbType.Int, member.LinkedTo);
            this.SetInputParameter("@LoyaltyPoints", SqlDbType.Int, member.LoyaltyPoints);
            this.SetInputParameter("@MobileTelephone", SqlDbType.NVarChar, 50, member.MobileTelephone);
            this.SetInputParameter("@MobileTelephoneTAPI", SqlDbType.NVarChar, 50, member.MobileTelephoneTAPI);
            this.SetInputParameter("@PictureTakenInd", SqlDbType.TinyInt, member.PictureTakenInd);
            this.SetInputParameter("@PIN", SqlDbType.SmallInt, member.Pin);
            this.SetInputParameter("@PreferredLockerID", SqlDbType.NVarChar, 15, member.PrefferedLockerId);
            this.SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, 15, member.priceLevelId);
            this.SetInputParameter("@PrimaryAddressInd", SqlDbType.TinyInt, member.PrimaryAddressInd);
            this.SetInputParameter("@Salutation", SqlDbType.NVarChar, 25, member.Salutation);
            this.SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, member.SiteId);
            this.SetInputParameter("@SmartCardUpdateInd", SqlDbType.TinyInt, member.SmartCardUpdateInd);
            this.SetInputParameter("@StatusID", SqlDbType.NVarChar, 15, member.StatusId);
            this.SetInputParameter("@TitleID", SqlDbType.NVarChar, 15, member.TitleId);
            this.SetInputParameter("@UserID", SqlDbType.NVarChar, 15, member.UserID);                                                                                                      
            this.SetInputParameter("@WorkCompany", SqlDbType.NVarChar, 50, member.WorkCompany);
            this.SetInputParameter("@WorkCountry", SqlDbType.NVarChar, 25, member.WorkCountry);
            this.SetInputParameter("@WorkDepartment", SqlDbType.NVarChar, 50, member.WorkDepartment);
            this.SetInputParameter("@WorkEmail", SqlDbType.NVarChar, 50, member.WorkEmail);
            this.SetInputParameter("@WorkFax", SqlDbType.NVarChar, 50, member.WorkFax);
            this.SetInputParameter("@WorkJobTitle", SqlDbType.NVarChar, 50, member.WorkJobTitle);
            this.SetInputParameter("@WorkLocality", SqlDbType.NVarChar, 75, member.WorkLocality);
            this.SetInputParameter("@WorkPostCode", SqlDbType.NVarChar, 25, member.WorkPostcode);
            this.SetInputParameter("@WorkProperty", SqlDbType.NVarChar, 75, member.WorkProperty);
            this.SetInputParameter("@WorkRegion", SqlDbType.NVarChar, 75, member.WorkRegion);
            this.SetInputParameter("@WorkStreet", SqlDbType.NVarChar, 75, member.WorkStreet);
            this.SetInputParameter("@WorkTelephone", SqlDbType.NVarChar, 50, member.WorkTelephone);
            this.SetInputParameter("@WorkTelephoneExtension", SqlDbType.NVarChar, 25, member.WorkTelephoneExt);
            this.SetInputParameter("@WorkTelephoneTAPI", SqlDbType.NVarChar, 50, member.WorkTelephoneTAPI);
            this.SetInputParameter("@WorkTown", SqlDbType.NVarChar, 75, member.WorkTown);
            this.SetInputParameter("@CorporateContactInd", SqlDbType.TinyInt, member.CorporateContactInd);
            this.SetInputParameter("@CorporateID", SqlDbType.Int, member.CorporateID);
            this.SetInputParameter("@PrimaryMemberInd", SqlDbType.TinyInt, member.PrimaryMemberInd);
            this.SetInputParameter("@IgnorePrimarySubsInd", SqlDbType.TinyInt, member.IgnorePrimarySubsInd);
            this.SetInputParameter("@InheritHomeAddress", SqlDbType.NVarChar, 1, member.InheritHomeAddress);
            this.SetInputParameter("@InheritWorkAddress", SqlDbType.NVarChar, 1, member.InheritWorkAddress);
            this.SetInputParameter("@CorporatePrimaryContactInd", SqlDbType.TinyInt, member.CorporatePrimaryContactInd);
            this.SetInputParameter("@IgnoreCorporateSubsInd", SqlDbType.TinyInt, member.IgnoreCorporateSubsInd);
            this.SetInputParameter("@InheritCCWorkAddress", SqlDbType.NVarChar, 1, member.InheritCCWorkAddress);
            this.SetInputParameter("@LoginID", SqlDbType.NVarChar, 50, member.LoginId);
            this.SetInputParameter("@JoinDate", SqlDbType.DateTime, member.JoinDate);
            this.SetInputParameter("@MainPhoneColumn", SqlDbType.TinyInt, member.MainPhoneColumn);
            this.SetInputParameter("@MainEmailColumn", SqlDbType.TinyInt, member.MainEmailColumn);

            // Call the method
            var result = ExecuteDataTable("GCUSP_MembersUpdate", CommandType.StoredProcedure);

            // Read the results
            var returnedMember = new MemberDetails();
            // The object created on the line above is replaced here by whatever ReadDataTable
            // returns.
            returnedMember = this.ReadDataTable(result);

            // Return the results
            return returnedMember;
        }

        /// <summary>
        /// Updates a list of members
        /// </summary>
        public void BulkUpdate(List<MemberDetails> members)
        {
            // All updates share one transaction, so the batch is applied all or nothing.
            try
            {
                // UpdateMember resets the parameters again for each member, so no member's values
                // carry over into the next call.
                this.ResetParameters();

                this.StartTransaction();

                // An empty list starts and commits a transaction that changes nothing. A null list
                // throws inside the try, so the transaction that was just started is still rolled
                // back.
                foreach (var member in members)
                {
                    // The row returned by UpdateMember is discarded here; callers that need the
                    // refreshed records must read them again.
                    this.UpdateMember(member);
                }

                this.CommitSqlTransaction();
            }
            catch (Exception)
            {
                // Any exception, whether from SQL or from mapping a result, rolls back every
                // member updated so far in this batch.
                this.RollbackSqlTransaction();
                // The bare throw rethrows the original exception with its stack trace, after the
                // rollback has run.
                throw;
            }

        }

        #endregion

        #region Queries

        /// <summary>
        /// The duplicate check runs a scalar user function through a text command, with the three
        /// values bound as parameters rather than joined into the SQL.
        /// </summary>
        public bool DoesMemberExist(string firstNames, string lastNames, DateTime DOB)
        {
            int intResponse = -1;
            object result = null;

            // The parameter names in this text must match the names given to SetInputParameter
            // below, character for character, including @LastNamee.
            var sql = "SELECT [dbo].GCUDF_DoesMemberAlreadyExist(" +
                "@FirstNames, @LastNamee, @BirthDate)";

            this.ResetParameters();

            this.SetInputParameter("@FirstNames", SqlDbType.NVarChar, 25, firstNames);
            this.SetInputParameter("@LastNamee", SqlDbType.NVarChar, 25, lastNames);
            this.SetInputParameter("@BirthDate", SqlDbType.DateTime, DOB);

            // The scalar result is converted to an int below. Any nonzero value means a match: 1
            // gives true and 0 gives false.
            result = this.ExecuteScalar(sql, System.Data.CommandType.Text);

            try
            {
                // Convert.ToInt32 of a null object gives 0, so an empty scalar result reads as
                // "does not exist".
                intResponse = Convert.ToInt32(result);
            }
            catch (FormatException ex)
            {
                // Only a FormatException, such as non-numeric text, is wrapped in AppException.
                // Other conversion failures pass up unchanged.
                throw new AppException("Format Exception in Members.DoesMemberExist", ex);
            }

            // The initial -1 never reaches this line, because the try either assigns intResponse
            // or throws.
            return Convert.ToBoolean(intResponse);
        }



        /// <summary>
        /// A maxRows of 0 is passed to the procedure as is; how 0 is read is decided there.
        /// </summary>
        public List<MemberDetails> GetMembersByEmail(string emailAddress, int maxRows = 0)
        {

            ResetParameters();

            SetInputParameter("@emailAddress", SqlDbType.NVarChar, 255, emailAddress);
            SetInputParameter("@MaxRows", SqlDbType.Int, maxRows);

            var reader = this.ExecuteStoredProc("GCUSP_GetMembersByEmail");

            var myReturn = new List<MemberDetails>();
            // Each row is mapped by ReadDataReader into its own MemberDetails, in the order the
            // procedure returns the rows.
            while (reader.Read())
            {
                var myMemberDetails = new MemberDetails();
                myMemberDetails = this.ReadDataReader(reader);
                myReturn.Add(myMemberDetails);
            }
            // The reader is closed only after every row has been read, and the list is built
            // completely before it is returned.
            reader.Close();

            return myReturn;
        }

        /// <summary>
        /// This method asks whether a member ID is present, using a stored procedure called through
        /// the single-argument ExecuteScalar overload.
        /// </summary>
        public bool DoesMemberExistByID(int memberId)
        {
            this.ResetParameters();

            this.SetInputParameter("MemberId", SqlDbType.Int, memberId);

            // The scalar goes through its string form and is then parsed, so it must be the text
            // of an integer. For example, "2" parses to 2 and gives true, while "0" gives false.
            string returnValue = ExecuteScalar("GCUSP_DoesMemberExist").ToString();
            int results = Convert.ToInt32(returnValue);
            return (results > 0);
        }

        /// <summary>
        /// This has the same shape as GetMembersByEmail but calls a different procedure. The
        /// matching rule for a partial address lives in that procedure.
        /// </summary>
        public List<MemberDetails> GetMembersByEmailPartialMatch(string emailAddress, int maxRows = 0)
        {

            this.ResetParameters();

            SetInputParameter("@emailAddress", SqlDbType.NVarChar, 255, emailAddress);
            SetInputParameter("@MaxRows", SqlDbType.Int, maxRows);

            var reader = this.ExecuteStoredProc("GCUSP_GetMembersByEmailPartialMatch");

            var myReturn = new List<MemberDetails>();
            while (reader.Read())
            {
                var myMemberDetails = new MemberDetails();
                myMemberDetails = this.ReadDataReader(reader);
                myReturn.Add(myMemberDetails);
            }
            reader.Close();

            return myReturn;
        }

        /// <summary>
        /// The three criteria are optional. Each one is added only when it is non-empty, so an
        /// omitted criterion falls back to the procedure's default for that parameter.
        /// </summary>
        public List<MemberDetails> GetMembersByDetails(string id, string firstNames, string lastName)
        {
            this.ResetParameters();

            if (!string.IsNullOrEmpty(id))
            {
                // The ID is passed as text of up to 10 characters, not as an int.
                SetInputParameter("@MemberID", SqlDbType.NVarChar, 10, id);
            }

            if (!string.IsNullOrEmpty(firstNames))
            {
				SetInputParameter("@FirstNames", SqlDbType.NVarChar, 25, firstNames);
            }

            
            // For example, lastName "Smith" with id and firstNames empty sends only @LastName.
            if (!string.IsNullOrEmpty(lastName))
            {
                SetInputParameter("@LastName", SqlDbType.NVarChar, 25, lastName);
            }

            var reader = this.ExecuteStoredProc("GCUSP_GetMembersByDetails");

            var myReturn = new List<MemberDetails>();
            while (reader.Read())
            {
                var myMemberDetails = new MemberDetails();
                myMemberDetails = this.ReadDataReader(reader);
                myReturn.Add(myMemberDetails);
            }
            reader.Close();

            return myReturn;
        }

        /// <summary>
        /// Get all members associated with the given member ID
        /// </summary>
        /// <param name="memberId">Member ID of a linked member</param>
        /// <returns> 
        ///List of linked members with the given member Id as their primary contact
        ///</returns>        
        public List<MemberDetails> GetAssociatedMembers(int memberId)
        {
            this.ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);

            // Here ReadDataReader's result is added directly, without first creating a placeholder
            // object.
            var reader = this.ExecuteStoredProc("GCUSP_GetAssociatedMembersForMember");
            var myReturn = new List<MemberDetails>();

            while (reader.Read())
            {
                MemberDetails myMemberDetails = this.ReadDataReader(reader);
                myReturn.Add(myMemberDetails);
            }
            reader.Close();

            return myReturn;
        }

        /// <summary>
        /// Get all members linked to the given primary member
        /// </summary>
        /// <param name="primaryMemberID">ID of primary member</param>
        /// <returns> 
        ///List of linked members with the given member Id as their primary contact.
        ///</returns>
        public List<MemberDetails> GetLinkedMembers(int primaryMemberID)
        {

            this.ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, primaryMemberID);

            var MyReader = this.ExecuteStoredProc("GCUSP_GetLinkedMembersForMemberID");
            var myReturn = new List<MemberDetails>();
            while (MyReader.Read())
            {
                var myMemberDetails = new MemberDetails();
                myMemberDetails = this.ReadDataReader(MyReader);
                myReturn.Add(myMemberDetails);
            }
            MyReader.Close();
            return myReturn;
            
        }
        /// <summary>
        /// Get all members linked to the given primary member
        /// </summary>
        /// <param name="memberIds">Comma separated list of Member IDs</param>
        /// <returns> 
        ///List of linked members with the given member Id as their primary contact.
        ///</returns>
        public List<MemberDetails> GetLinkedMembers(string memberIds)
        {
            this.ResetParameters();
            // The comma-separated IDs are sent as a single VarChar value with no size given.
            // Splitting the list into IDs happens in the procedure.
            SetInputParameter("@MemberIds", SqlDbType.VarChar, memberIds);

            var reader = this.ExecuteStoredProc("GCUSP_GetLinkedMembersForMemberIds");
            var myReturn = new List<MemberDetails>();
            while (reader.Read())
            {
                var myMemberDetails = new MemberDetails();
                myMemberDetails = this.ReadDataReader(reader);
                myReturn.Add(myMemberDetails);
            }
            reader.Close();
            return myReturn;
        }

        /// <summary>
        /// This returns the member records that the procedure reports as links for the given ID,
        /// mapped the same way as the other list queries.
        /// </summary>
        public List<MemberDetails> GetLinks(int memberID)
        {
            ResetParameters();
            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            var reader = ExecuteStoredProc("GCUSP_GetMemberLinksForID");
            var myReturn = new List<MemberDetails>();
            while (reader.Read())
            {
                var myMemberDetails = new MemberDetails();
                myMemberDetails = ReadDataReader(reader);
                myReturn.Add(myMemberDetails);
            }
            reader.Close();
            return myReturn;
        }

        /// <summary>
        /// IdList is sent as one NVarChar string declared at 3999 characters, and the procedure
        /// does the splitting.
        /// </summary>
        public List<MemberDetails> GetMembersOnIDs(string IdList)
        {
            ResetParameters();
            SetInputParameter("@IDList", SqlDbType.NVarChar, 3999, IdList);

            var reader = ExecuteStoredProc("GCUSP_GetMembersForIDList");
            var myReturn = new List<MemberDetails>();
            while (reader.Read())
            {
                var myMemberDetails = new MemberDetails();
                myMemberDetails = this.ReadDataReader(reader);
                myReturn.Add(myMemberDetails);
            }
            reader.Close();
            return myReturn;
        }

        /// <summary>
        /// The finally block closes the connection whether or not the procedure throws. The
        /// returned DataTable is an in-memory copy, so it stays usable after the close.
        /// </summary>
        public DataTable GetMemberByFirstNameLastNameEmail(string firstName, string lastName, string emailAddress)
        {
            try
            {
                this.ResetParameters();
                this.SetInputParameter("@FirstName", SqlDbType.NVarChar, 25, firstName);
                this.SetInputParameter("@LastName", SqlDbType.NVarChar, 25, lastName);
                this.SetInputParameter("@EmailAddress", SqlDbType.NVarChar, 255, emailAddress);

                // The procedure name is used exactly as written here and must match the database
                // object.
                return ExecuteDataTable("GCUSP_GetMemberByFirsNameLastNameEmail", System.Data.CommandType.StoredProcedure);
            }
            finally
            {
                CloseConnection();
            }
        }

        /// <summary>
        /// Unlike GetMemberSearch, every criterion is always sent here. The two Bit flags tell the
        /// procedure whether the email and date of birth must match exactly.
        /// </summary>
        public DataTable MemberSearch(string firstName, string lastName, string emailAddress, bool emailMustMatch, DateTime dateOfBirth, bool dateOfBirthMustMatch)
        {
            try
            {
                ResetParameters();

                SetInputParameter("@FirstName", SqlDbType.NVarChar, 25, firstName);
                SetInputParameter("@LastName", SqlDbType.NVarChar, 25, lastName);
                SetInputParameter("@EmailAddress", SqlDbType.NVarChar, 255, emailAddress);
                SetInputParameter("@EmailAddressMustMatch", SqlDbType.Bit, emailMustMatch);
                // The date of birth is sent even when it holds DateTime.MinValue, because no value
                // is filtered out in this method.
                SetInputParameter("@DateOfBirth", SqlDbType.DateTime, dateOfBirth);
                SetInputParameter("@DateOfBirthMustMatch", SqlDbType.Bit, dateOfBirthMustMatch);

                return ExecuteDataTable("GCUSP_SearchMember", System.Data.CommandType.StoredProcedure);
            }
            finally
            {
                // As in GetMemberByFirstNameLastNameEmail, the connection is closed here after the
                // table has been filled.
                CloseConnection();
            }
        }

        /// <summary>
        /// Both login values go in as typed parameters to the procedure. Any match logic and the
        /// shape of the returned rows are defined there.
        /// </summary>
        public DataTable GetMemberByLoginIdPassword(string loginId, string password)
        {
            ResetParameters();

            SetInputParameter("@LoginId", SqlDbType.NVarChar, 50, loginId);
            SetInputParameter("@Password", SqlDbType.NVarChar, 25, password);

			return ExecuteDataTable("GCUSP_GetMemberByLoginIdPassword", System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// This returns the full member row for a login ID, with no second credential required.
        /// </summary>
        public DataTable GetFullMemberByLoginId(string loginId)
        {
            ResetParameters();
            SetInputParameter("@LoginId", SqlDbType.NVarChar, 50, loginId);
            return ExecuteDataTable("GCUSP_GetFullMemberByLoginId", System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// Both the member ID and the PIN are passed as strings (NVarChar 50 and 25), so the
        /// caller's text is sent without being parsed to a number.
        /// </summary>
        public DataTable GetMemberByMemberIDPIN(string memberId, string pin)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.NVarChar, 50, memberId);
            SetInputParameter("@PIN", SqlDbType.NVarChar, 25, pin);

			return ExecuteDataTable("GCUSP_GetMemberByMemberIDPIN", System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// The allowDuplicates Bit is forwarded to the procedure, which decides how more than one
        /// member with the same home email is treated.
        /// </summary>
        public DataTable GetMemberByHomeEmailPIN(string emailAddy, string pin, bool allowDuplicates)
        {
            ResetParameters();

            SetInputParameter("@Email", SqlDbType.NVarChar, 255, emailAddy);
            SetInputParameter("@PIN", SqlDbType.NVarChar, 25, pin);
            SetInputParameter("@AllowDuplicates", SqlDbType.Bit, allowDuplicates);

            return ExecuteDataTable("GCUSP_GetMemberByHomeEmailPIN", System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// This looks up a member by card ID plus date of birth. The DateTime is sent unchanged,
        /// time part included.
        /// </summary>
        public DataTable GetMemberByCardIdAndDOB(string cardId, DateTime dateOfBirth)
        {
            ResetParameters();

            SetInputParameter("@CardId", SqlDbType.NVarChar, 25, cardId);
            SetInputParameter("@DateOfBirth", SqlDbType.DateTime, dateOfBirth);

            return ExecuteDataTable("GCUSP_GetMemberByCardIdAndDOB", System.Data.CommandType.StoredProcedure);
        }
   
        /// <summary>
        /// The method returns true only when the procedure returns exactly one row whose IsPrimary
        /// value converts to 1. No rows, several rows or any other value such as 2 all give false.
        /// </summary>
        public bool IsPrimaryMember(int memberId)
        {
            bool result = false;

            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberId);

            DataTable dt = ExecuteDataTable("GCUSP_IsPrimaryMember", System.Data.CommandType.StoredProcedure);
            
            if (dt != null && dt.Rows != null && dt.Rows.Count == 1)
            {
                DataRow row = dt.Rows[0];
                // IsPrimary is converted through Convert.ToInt32, so bit, tinyint or
                // numeric-string columns all compare against 1.
                result = Convert.ToInt32(row["IsPrimary"]) == 1;
            }

            return result;
        }
        /// <summary>
        /// The int member ID is handed to a parameter declared as NVarChar 50.
        /// </summary>
        public DataTable GetMemberByID(int memberId)
        {
            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.NVarChar, 50, memberId);

            return ExecuteDataTable("GCUSP_GetMemberByID", System.Data.CommandType.StoredProcedure);
        }

        

        public DataTable GetMemberByEmailAddress(string addy)
        {
            ResetParameters();

            SetInputParameter("@EmailAddress", SqlDbType.NVarChar, 255, addy);

            return ExecuteDataTable("GCUSP_GetMemberByEmailAddress", System.Data.CommandType.StoredProcedure);
        }

        public DataTable GetMemberByNavigation(int memberId, NavigationMode navTo)
        {
            ResetParameters();

            SetInputParameter("@NavTo", SqlDbType.TinyInt, navTo);
            SetInputParameter("@CurrentID", SqlDbType.Int, memberId);

            return ExecuteDataTable("GCUSP_GetMemberByNavigation", System.Data.CommandType.StoredProcedure);
        }

        public DataTable GetMemberRelationList(int memberId, string sort, int rowIndex, int maxPageCount, out int totalCount)
        {
            // An out parameter must be assigned before the method returns; the real value
            // overwrites this one after execution.
            totalCount = 1;

            ResetParameters();

            SetInputParameter("@MemberId", SqlDbType.Int, Convert.ToInt32(memberId));
            SetInputParameter("@Sort", SqlDbType.NVarChar, sort);
            SetInputParameter("@CRindex", SqlDbType.Int, rowIndex);
            SetInputParameter("@MRcount", SqlDbType.Int, maxPageCount);

            // The output parameter is registered before execution, and the reference kept here is
            // read once the table has been filled.
            var trCount = SetOutputParameter("@TRcount", SqlDbType.Int);

            DataTable result = ExecuteDataTable("GCUSP_GetMemberRelation", System.Data.CommandType.StoredProcedure);

            // Output values are filled in only after the result rows have been consumed, which is
            // why this read comes after ExecuteDataTable.
            totalCount = Convert.ToInt32(trCount.Value);

            return result;
        }

        /// <summary>
        /// A call with only these thirteen arguments binds to this DataTable overload, because C#
        /// prefers the candidate that needs no default values. Giving any of the list overload's
        /// optional arguments by name selects that overload instead.
        /// </summary>
        public DataTable GetMemberSearch(string firstName, string lastName, string emailAddress, string homeTelephone, string mobileTelephone, string workTelephone, string postcode, int memberId, DateTime birthDate, string sort, int rowIndex, int maxPageCount, out int totalCount)
        {
            DataTable dtResult = null;
            totalCount = 1;

            ResetParameters();

            // Each text criterion is sent only when non-empty. An empty string and null both leave
            // the parameter out, so the procedure's default applies.
            if (!string.IsNullOrEmpty(firstName))
                SetInputParameter("@FirstName", SqlDbType.VarChar, firstName);
            if (!string.IsNullOrEmpty(lastName))
                SetInputParameter("@LastName", SqlDbType.VarChar, lastName);
            if (!string.IsNullOrEmpty(emailAddress))
                SetInputParameter("@EmailAddress", SqlDbType.VarChar, emailAddress);
            if (!string.IsNullOrEmpty(homeTelephone))
                SetInputParameter("@HomeTelephone", SqlDbType.VarChar, homeTelephone);
            if (!string.IsNullOrEmpty(mobileTelephone))
                SetInputParameter("@MobileTelephone", SqlDbType.VarChar, mobileTelephone);
            if (!string.IsNullOrEmpty(workTelephone))
                SetInputParameter("@WorkTelephone", SqlDbType.VarChar, workTelephone);
            if (!string.IsNullOrEmpty(postcode))
                SetInputParameter("@Postcode", SqlDbType.VarChar, postcode);
            // A memberId of 0 or less means "no ID filter", so the parameter is skipped entirely.
            if (memberId > 0)
                SetInputParameter("@MemberId", SqlDbType.Int, memberId <= 0 ? Convert.ToInt32(null) : memberId);
            // default(DateTime) equals DateTime.MinValue, so passing it means "no birth date
            // filter". Any later date is sent. For example, firstName "Ann" with every other
            // criterion empty, memberId 0 and birthDate default sends @FirstName plus the three
            // paging parameters.
            if (birthDate > DateTime.MinValue)
                SetInputParameter("@BirthDate", SqlDbType.DateTime, birthDate);

            // Sort and the two paging values are always sent, even when null or zero.
            SetInputParameter("@Sort", SqlDbType.NVarChar, sort);
            SetInputParameter("@CRindex", SqlDbType.Int, rowIndex);
            SetInputParameter("@MRcount", SqlDbType.Int, maxPageCount);

            var trCount = SetOutputParameter("@TRcount", SqlDbType.Int);

            dtResult = ExecuteDataTable("GCUSP_GetMemberSearch", System.Data.CommandType.StoredProcedure);

            totalCount = Convert.ToInt32(trCount.Value);

            return dtResult;
        }


        /// <summary>
        /// This overload calls the same procedure as the DataTable version but maps each row
        /// through ReadDataReaderWithFewFields into MemberDetails. The trailing nullable flags are
        /// sent only when they have a value.
        /// </summary>
        public List<MemberDetails> GetMemberSearch(string firstName, string lastName, string emailAddress, string homeTelephone, string mobileTelephone, string workTelephone, string postcode, int memberId, DateTime birthDate, string sort, int rowIndex, int maxPageCount, out int totalCount, bool? compareFirstNamesWithSalution = null, bool? allowNullBirthDateAsMatched = null, bool? compareGender = null, byte? gender = null)
        {
            totalCount = 1;

            ResetParameters();

            if (!string.IsNullOrEmpty(firstName))
                SetInputParameter("@FirstName", SqlDbType.VarChar, firstName);
            if (!string.IsNullOrEmpty(lastName))
                SetInputParameter("@LastName", SqlDbType.VarChar, lastName);
            if (!string.IsNullOrEmpty(emailAddress))
                SetInputParameter("@EmailAddress", SqlDbType.VarChar, emailAddress);
            if (!string.IsNullOrEmpty(homeTelephone))
                SetInputParameter("@HomeTelephone", SqlDbType.VarChar, homeTelephone);
            if (!string.IsNullOrEmpty(mobileTelephone))
                SetInputParameter("@MobileTelephone", SqlDbType.VarChar, mobileTelephone);
            if (!string.IsNullOrEmpty(workTelephone))
                SetInputParameter("@WorkTelephone", SqlDbType.VarChar, workTelephone);
            if (!string.IsNullOrEmpty(postcode))
                SetInputParameter("@Postcode", SqlDbType.VarChar, postcode);
            if (memberId > 0)
                SetInputParameter("@MemberId", SqlDbType.Int, memberId <= 0 ? Convert.ToInt32(null) : memberId);
            if (birthDate > DateTime.MinValue)
                SetInputParameter("@BirthDate", SqlDbType.DateTime, birthDate);
            // A null flag leaves its parameter out, so the procedure default applies; an explicit
            // false is sent as a 0 bit.
            if (compareFirstNamesWithSalution.HasValue)
                SetInputParameter("@CompareFirstNamesWithSalutation", SqlDbType.Bit, compareFirstNamesWithSalution.Value);

            if (compareGender.HasValue)
                SetInputParameter("@CompareGender", SqlDbType.Bit, compareGender.Value);
            if (gender.HasValue)
                SetInputParameter("@Gender", SqlDbType.TinyInt, gender.Value);

            // This nullable flag is sent as @NullBirthDateIsValidMatch; the null-birth-date
            // matching rule is defined by the procedure.
            if (allowNullBirthDateAsMatched.HasValue)
                SetInputParameter("@NullBirthDateIsValidMatch", SqlDbType.Bit, allowNullBirthDateAsMatched.Value);
            SetInputParameter("@Sort", SqlDbType.NVarChar, sort);
            SetInputParameter("@CRindex", SqlDbType.Int, rowIndex);
            SetInputParameter("@MRcount", SqlDbType.Int, maxPageCount);
            
            // With SqlClient, output parameter values are set only after the data reader is
            // closed. That is why @TRcount is read after the using block below, not inside it.
            var trCount = SetOutputParameter("@TRcount", SqlDbType.Int);
            var items = new List<MemberDetails>();

            // The using block disposes the reader even if mapping a row throws, and the explicit
            // Close inside it runs before the dispose on the normal path.
            using (var reader = ExecuteStoredProc("GCUSP_GetMemberSearch"))
            {
                while (reader.Read())
                {
                    items.Add(ReadDataReaderWithFewFields(reader));
                }
                reader.Close();
            }

            // If this line moved inside the using block, it would read the output parameter before
            // the reader was closed.
            totalCount = Convert.ToInt32(trCount.Value);
            return items;
        }
        /// <summary>
        /// Bookings are fetched for one member between two date-times.
        /// </summary>
        public DataTable GetUsersCurrentBookings(int memberId, DateTime startDate, DateTime endDate)
        {
            ResetParameters();
            // Each date is formatted with the invariant culture as "yyyy-MM-dd HH:mm:ss", so the
            // text layout does not depend on the thread's culture. Fractional seconds are dropped;
            // a time at 10:15:30.500 is sent as 10:15:30.
            SetInputParameter("@startDatetime", SqlDbType.DateTime, startDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            SetInputParameter("@endDatetime", SqlDbType.DateTime, endDate.ToString("yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture));
            SetInputParameter("@MemberID", SqlDbType.Int, memberId);

            return ExecuteDataTable("GCUSP_ConnectGetMemberBookings", System.Data.CommandType.StoredProcedure);
        }


        /// <summary>
        /// Gets unpaid sales, excluding:
        ///  related to sales in the basket,
        ///  for the member and any member he is the primary of,
        ///  or any links to him
        /// </summary>
        public DataTable GetUnpaidSalesForPrimaryOrLinks(int memberId)
        {
            // The short form fixes isStaffFacing to false and infringeOnSalesInBasket to true.
            return GetUnpaidSalesForPrimaryOrLinks(memberId, false, true);
        }

        /// <summary>
        /// Gets unpaid sales, excluding:
        ///  related to sales in the basket,
        ///  for the member and any member he is the primary of,
        ///  or any links to him
        /// </summary>
        /// <param name="infringeOnSalesInBasket">Weather or not sales attached to items is in the basket cared about.</param>
        public DataTable GetUnpaidSalesForPrimaryOrLinks(int memberID, bool isStaffFacing, bool infringeOnSalesInBasket)
        {
            // Both Bit flags are forwarded unchanged, and the procedure applies the exclusions
            // described in the summary.
            ResetParameters();

            SetInputParameter("@MemberID", SqlDbType.Int, memberID);
            SetInputParameter("@IsStaffFacing", SqlDbType.Bit, isStaffFacing);
            SetInputParameter("@InfringeOnSalesInBasket", SqlDbType.Bit, infringeOnSalesInBasket);

            return ExecuteDataTable("GCUSP_GetUnpaidSalesForPrimaryOrLinks", System.Data.CommandType.StoredProcedure);
        }

        /// <summary>
        /// The new PIN is sent as an Int together with the member ID. The integer returned comes
        /// from the ref argument that ExecuteStoredProc fills in, and it stays 0 if the helper does
        /// not set it.
        /// </summary>
        public int UpdatePin(int pin, int memberId)
        {
            int result = 0;
            ResetParameters();

            SetInputParameter("@PIN", SqlDbType.Int, pin);
            SetInputParameter("@MEMBERID", SqlDbType.Int, memberId);

            // The ref overload of ExecuteStoredProc writes its outcome into result, and that value
            // becomes this method's return value.
            ExecuteStoredProc("GCUSP_ConnectUpdatePassword1", ref result);

            return result;
        }

        #endregion

        #endregion
    }
}
