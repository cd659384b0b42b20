using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
	/// <summary>
	/// Business layer functionality for <see cref="Members"/>
	/// </summary>
    public partial class Members : BaseDataObject, IMembersData
    {
		#region Field Name Constants
		public const string CorporateContactInd         = "CorporateContactInd";
        public const string CorporateID                 = "CorporateID";
        public const string CorporatePrimaryContactInd  = "CorporatePrimaryContactInd";
        public const string IgnoreCorporateSubsInd      = "IgnoreCorporateSubsInd";
        public const string AddedDate                   = "AddedDate";
        public const string BirthDate                   = "BirthDate";
        public const string CardId                      = "CardId";
        public const string CardRequiredInd             = "CardRequiredInd";
        public const string FirstNames                  = "FirstNames";
        public const string LastName                    = "LastName";
        public const string HomeCountry                 = "HomeCountry";
        public const string HomeEmail                   = "HomeEmail";
        /// <summary>
        /// The column name is "Homefax" with a lowercase f; the constant keeps that spelling.
        /// </summary>
        public const string HomeFax                     = "Homefax";
        public const string HomeLocality                = "HomeLocality";
        public const string HomePostcode                = "HomePostcode";
        public const string HomeProperty                = "HomeProperty";
        public const string HomeRegion                  = "HomeRegion";
        public const string HomeStreet                  = "HomeStreet";
        public const string HomeTelephone               = "HomeTelephone";
        public const string HomeTelephoneTAPI           = "HomeTelephoneTAPI";
        public const string HomeTown                    = "HomeTown";
        public const string JoinDate                    = "JoinDate";
        public const string LinkedTo                    = "LinkedTo";
        public const string LoyaltyPoints               = "LoyaltyPoints";
        /// <summary>
        /// The member id constant maps to the column "ID", not "MemberId".
        /// </summary>
        public const string MemberId                    = "ID";
        public const string PictureTakenInd             = "PictureTakenInd";
        public const string Salutation                  = "Salutation";
        public const string SiteId                      = "SiteId";
        public const string SmartCardUpdateInd          = "SmartCardUpdateInd";
        public const string IgnorePrimarySubsInd        = "IgnorePrimarySubsInd";
        public const string Original_IgnorePrimarySubsInd = "Original_IgnorePrimarySubsInd";
        public const string InheritCCWorkAddress        = "InheritCCWorkAddress";
        public const string InheritHomeAddress          = "InheritHomeAddress";
        public const string InheritWorkAddress          = "InheritWorkAddress";
        public const string MobileTelephone             = "MobileTelephone";
        public const string MobileTelephoneTAPI         = "MobileTelephoneTAPI";
        public const string OnlineConsentDate           = "OnlineConsentDate";
        public const string OnlineConsentGuardianName   = "OnlineConsentGuardianName";
        public const string PrimaryAddressInd           = "PrimaryAddressInd";
        public const string PrimaryMemberInd            = "PrimaryMemberInd";
        public const string TitleId                     = "TitleId";
        public const string PriceLevelId                = "PriceLevelId";
        public const string StatusId                    = "StatusId";
        public const string StatusDate                  = "StatusDate";
        public const string UserId                      = "UserId";
        public const string WebLoginAttempts            = "WebLoginAttempts";
        public const string WorkTelephone               = "WorkTelephone";
        public const string WorkCompany                 = "WorkCompany";
        public const string WorkDepartment              = "WorkDepartment";
        public const string WorkCountry                 = "WorkCountry";
        public const string WorkEmail                   = "WorkEmail";
        public const string WorkFax                     = "WorkFax";
        public const string WorkJobTitle                = "WorkJobTitle";
        public const string WorkLocality                = "WorkLocality";
        public const string WorkPostCode                = "WorkPostCode";
        public const string WorkProperty                = "WorkProperty";
        public const string WorkRegion                  = "WorkRegion";
        public const string WorkStreet                  = "WorkStreet";
        public const string WorkTelephoneExt            = "WorkTelephoneExtension";
        public const string WorkTelephoneTAPI           = "WorkTelephoneTAPI";
        public const string WorkTown                    = "WorkTown";
        public const string LoginId                     = "LoginId";
        public const string Password                    = "Password";
        public const string Pin                         = "Pin";
        public const string PrefferedLockerId           = "PreferredLockerID";
        public const string SecurePassword                = "Secure_Password";
        public const string SecurePasswordSalt            = "Secure_Password_Salt";
        public const string Title                       = "Title";
        public const string Gender                      = "Gender";
        public const string InfringementPriceLevelID    = "InfringementPriceLevelID";
        public const string PreferredSiteID             = "PreferredSiteID";
        public const string PriceLevelDescription       = "PriceLevelDescription";
        public const string SiteDescription             = "SiteDescription";
        public const string CanBookForOthersInd         = "CanBookForOthersInd";
        public const string DefaultLinkedIDToBookFor    = "DefaultLinkedIDToBookFor";
        public const string StatusDescription           = "StatusDescription";
        public const string BlockLinkedBookingsInd      = "BlockLinkedBookingsInd";
        
        public const string MainPhoneColumn             = "Main_Phone_Column";
        public const string MainEmailColumn             = "Main_Email_Column";
        
        #region User Fields Table Column Names
        private const string ProfileId = "ProfileId";
        private const string SectionId = "SectionId";
        private const string SectionName = "SectionName";
        private const string UserFieldName = "UserFieldName";
        private const string TypeInd = "TypeInd";
        private const string UserFieldId = "UserFieldId";
        private const string UserFieldValue = "Val";
        private const string OptionsCSV = "CSV";
        private const string UserFieldDisplayText = "DisplayText";
        private const string UserFieldSortOrder = "SortOrder"; 
        #endregion

        private const string ForceBookingPaymentInd     = "ForceBookingPaymentInd";
        private const string DateTimeChanged            = "DateTimeChanged";
        private const string KioskLoginAttempts         = "kioskloginAttempts";
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="Members"/> class.
		/// </summary>
		/// <param name="dbName">Name of the database.</param>
		/// <param name="serverName">Name of the server.</param>
		/// <param name="userId">The user id.</param>
		/// <param name="password">The password.</param>
		/// <param name="useTrustedSecurity">if set to <c>true</c> [use trusted security].</param>
		/// <param name="applicationName">Name of the application.</param>
		public Members(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
			: base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Members"/> class.
		/// </summary>
		/// <param name="dbName">Name of the database.</param>
		/// <param name="serverName">Name of the server.</param>
		public Members(string dbName, string serverName)
			: base(dbName, serverName)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Members"/> class.
		/// </summary>
		public Members()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Members"/> class.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		public Members(string connectionString)
			: base(connectionString)
		{
		}



		/// <summary>
		/// Initializes a new instance of the <see cref="Members"/> class.
		/// </summary>
		/// <param name="databasePrefix">The database prefix.</param>
		public Members(DatabasePrefix databasePrefix)
			: base(databasePrefix)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Members"/> class.
		/// </summary>
		/// <param name="shareConnectionWithObject">The share connection with object.</param>
		public Members(BaseDataObject shareConnectionWithObject)
			: base(shareConnectionWithObject)
		{
		}
		#endregion
		#region Member Picture

		/// <summary>
		/// Inserts the member picture.
		/// </summary>
		/// <param name="memberId">The member id.</param>
		/// <param name="image">The image.</param>
		/// <param name="siteId">The site id.</param>
		/// <param name="pcId">The pc id.</param>
		/// <param name="userId">The user id.</param>
		public void InsertMemberPicture(int memberId, byte[] image, string siteId,
			int? pcId, string userId)
		{
			ResetParameters();
			SetInputParameter("@MemberID", SqlDbType.Int, memberId);
			SetInputParameter("@Image", SqlDbType.Image, image);
			SetInputParameter("@SiteIdForLogging", SqlDbType.NVarChar, siteId);
			// pcId is an int? but is sent as NVarChar for logging.
			SetInputParameter("@PcIdForLogging", SqlDbType.NVarChar, pcId);
			SetInputParameter("@UserIdForLogging", SqlDbType.NVarChar, userId);
			ExecuteNonQuery("GCUSP_CreateMemberPicture");
		}

		/// <summary>
		/// Retrieves the member picture.
		/// </summary>
		/// <param name="memberId">The member id.</param>
		/// <returns></returns>
		public byte[] RetrieveMemberPicture(int memberId)
		{
			ResetParameters();
			SetInputParameter("@MemberID", SqlDbType.Int, memberId);
			// A NULL scalar (no row) casts to a null array. The caller receives null when there is
			// no picture row.
			var picture = (byte[])ExecuteScalar("GCUSP_GetMemberPicture");
			return picture;
		}
		#endregion

		#region Member Details
		/// <summary>
		/// Retrieves a member from an ID.
		/// </summary>
		/// <param name="memberId">The member id.</param>
		/// <returns></returns>
		public MemberDetails Retrieve(int memberId)
        {
			ResetParameters();
			SetInputParameter("@ID", SqlDbType.Int, memberId);
			var reader = ExecuteStoredProc("GCUSP_GetMemberDetails");
			var retVal = new MemberDetails();
			// When no row comes back, a new empty MemberDetails is returned rather than null.
			if (reader.Read())
			{
				retVal = ReadDataReader(reader);
			}
			reader.Close();
			return retVal;
        }
		/// <summary>
		/// Retrieves a collection of members from a filtered criteria. 
		/// Added complexity for allowing navigation
		/// through only certain subsets of permissions.
		/// </summary>
		/// <param name="memberId">The member id.</param>
		/// <param name="allQualifiers">All qualifiers.</param>
		/// <param name="ExcludedStatusGroupIds">The excluded status group ids.</param>
		/// <returns></returns>
		public MemberDetails Retrieve_PermissionRestricted(int memberId, IEnumerable<Qualifier> allQualifiers, string ExcludedStatusGroupIds = "")
		{
			ResetParameters();
			SetInputParameter("@ID", SqlDbType.Int, memberId);

			// The qualifier XML is built as a string and sent as an Xml parameter, so it must stay
			// well-formed.
			StringBuilder sbfilterData = GetQualifiersXml(allQualifiers);
            SetInputParameter("@Qualifiers", SqlDbType.Xml, sbfilterData.ToString());

			// The parameter is only set when exclusions are given, so an empty or null string
			// leaves @ExcludedStatusGroupIds to the procedure's own default.
			if (!string.IsNullOrEmpty(ExcludedStatusGroupIds))
				SetInputParameter("@ExcludedStatusGroupIds", SqlDbType.NVarChar, ExcludedStatusGroupIds);

			var reader = ExecuteStoredProc("GCUSP_GetMemberDetails_Complex");
			var retVal = new MemberDetails();
			if (reader.Read())
			{
				retVal = ReadDataReader(reader);
			}
			reader.Close();
            return retVal;
        }
        
		/// <summary>
		/// Retrieves the member balances.
		/// </summary>
		/// <param name="memberId">The member id.</param>
		/// <returns></returns>
		public MemberBalances RetrieveMemberBalances(int memberId)
        {
			ResetParameters();
			SetInputParameter("@MemberId", SqlDbType.Int, memberId);
			var dt = ExecuteDataTable("GCUSP_GetMemberBalances", CommandType.StoredProcedure);
			var retVal = new MemberBalances();
			if (dt.Rows != null && dt.Rows.Count > 0)
			{
				foreach (DataRow row in dt.Rows)
				{
					// Each row overwrites the balance, so if the procedure returns several rows,
					// the last one wins. A NULL balance reads as 0 rather than throwing.
					retVal.LoyaltyPoints = row[LoyaltyPoints] == DBNull.Value ? 0 : Convert.ToInt32(row[LoyaltyPoints]);
				}
			}
			return retVal;
        }

		/// <summary>
		/// Retrieves (with navigation).
		/// </summary>
		/// <param name="memberId">The member id.</param>
		/// <param name="navTo">The nav to.</param>
		/// <returns></returns>
		public MemberDetails RetrieveByNavigation(int memberId, NavigationMode navTo)
		{
			ResetParameters();
			// The NavigationMode value is sent as a TinyInt, so its numeric values must fit in 0
			// to 255 and match what the procedure expects.
			SetInputParameter("@NavTo", SqlDbType.TinyInt, navTo);
			SetInputParameter("@CurrentID", SqlDbType.Int, memberId);
			var reader = ExecuteStoredProc("GCUSP_GetMemberByNavigation");
			// Unlike Retrieve(int), this returns null when navigation finds no member, so callers
			// must check for null.
			MemberDetails retVal = null;
			if (reader.Read())
			{
				retVal = ReadDataReader(reader);
			}
			reader.Close();
			return retVal;
		}

		/// <summary>
		/// Retrieves (with navigation) a collection of members from a filtered criteria. 
		/// Added complexity for allowing navigation
		/// through only certain subsets of permissions.
		/// </summary>
		/// <param name="memberId">The member id.</param>
		/// <param name="navTo">The nav to.</param>
		/// <param name="allQualifiers">All qualifiers.</param>
		/// <param name="ExcludedStatusGroupIds">The excluded status group ids.</param>
		/// <returns></returns>
		public MemberDetails RetrieveByNavigation_PermissionRestricted(int memberId, NavigationMode navTo, IEnumerable<Qualifier> allQualifiers, string ExcludedStatusGroupIds = "")
		{
			ResetParameters();
			SetInputParameter("@NavTo", SqlDbType.TinyInt, navTo);
			SetInputParameter("@CurrentID", SqlDbType.Int, memberId);

			StringBuilder sbfilterData = GetQualifiersXml(allQualifiers);
			SetInputParameter("@Qualifiers", SqlDbType.Xml, sbfilterData.ToString());

			// As in Retrieve_PermissionRestricted, empty exclusions are not sent at all.
			if (!string.IsNullOrEmpty(ExcludedStatusGroupIds))
				SetInputParameter("@ExcludedStatusGroupIds", SqlDbType.NVarChar, ExcludedStatusGroupIds);

			var reader = ExecuteStoredProc("GCUSP_GetMemberByNavigation_Complex");

			// Null means there is no member in that direction within the qualifiers.
			MemberDetails retVal = null;
			if (reader.Read())
			{
				retVal = ReadDataReader(reader);
			}
			reader.Close();
			return retVal;
		}

		private static StringBuilder GetQualifiersXml(IEnumerable<Qualifier> allQualifiers)
		{
			StringBuilder sbfilterData = new StringBuilder();
			sbfilterData.Append("<Qualifiers>");

			// When no qualifiers are given, the XML still holds one qualifier with all attributes
			// empty. The procedure therefore always receives at least one <Qualifier> element.
			if (allQualifiers != null && allQualifiers.Count() > 0)
			{
				// The sequence is copied into an array so it can be indexed; Count() above has
				// already enumerated it once.
				var qualifiers = allQualifiers.ToArray();
				for (int i = 0; i < qualifiers.Length; i++)
					sbfilterData.Append(string.Format("<Qualifier Id=\"{4}\" SiteId=\"{0}\" SiteGroupId=\"{1}\" StatusGroupId=\"{2}\" UserId=\"{3}\" />"
															, qualifiers[i].SiteId
															, qualifiers[i].SiteGroupId
															, qualifiers[i].StatusGroupIds
															, qualifiers[i].UserId
															, i + 1));
			}
			else
			{
				// This is the fallback single qualifier. Its Id is 1, matching the first Id in the
				// non-empty branch.
				sbfilterData.Append(string.Format("<Qualifier Id=\"{4}\" SiteId=\"{0}\" SiteGroupId=\"{1}\" StatusGroupId=\"{2}\" UserId=\"{3}\" />"
														, string.Empty
														, string.Empty
														, string.Empty
														, string.Empty
														, 1));
			}
			sbfilterData.Append("</Qualifiers>");

			return sbfilterData;
		}

		/// <summary>
		/// Retrieves the member(s).
		/// Note: This function is only used in two situations: 
		/// 1) RouteCU, by an account without the SuperAccess found in the siteGroups XML SPROC.
		/// 2) Bookings CU, if the full member details aren't available when retrieving members.
		/// IF YOU CHANGE THIS SPROC, CHANGE THE SPROC THAT COLLECTS EVERYTHING IN SQL!
		/// THEY USE THE SAME ONE
		/// </summary>
		/// <param name="firstNames">The first names.</param>
		/// <param name="lastName">Name of the last.</param>
		/// <param name="siteGroupId">The site group id.</param>
		/// <param name="maxRows">The max rows.</param>
		/// <returns></returns>
        public List<MemberDetails> Retrieve(string firstNames, string lastName, string siteGroupId, int maxRows = 0)
        {
			ResetParameters();
			SetInputParameter("@FirstNames", SqlDbType.NVarChar, firstNames);
			SetInputParameter("@LastName", SqlDbType.NVarChar, lastName);
			SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, siteGroupId);
			// maxRows defaults to 0 and is passed through unchanged; its meaning is left to the
			// procedure.
			SetInputParameter("@MaxRows", SqlDbType.Int, maxRows);
			var reader = ExecuteStoredProc("GCUSP_GetMemberDetailsByName");

			var retVal = new List<MemberDetails>();
            while (reader.Read())
            {
				MemberDetails details = ReadDataReader(reader);
                retVal.Add(details);
            }
			reader.Close();
			return retVal;
        }

		/// <summary>
		/// Gets a memberDetails list by passing a search criteria.
		/// </summary>
		/// <param name="criteria">The criteria.</param>
		/// <param name="siteGroupId">The site group id.</param>
		/// <param name="maxRows">The max rows.</param>
		/// <returns></returns>
		public List<MemberDetails> RetrieveMemberByCriteria(string criteria, string siteGroupId, int maxRows = 0)
		{
			ResetParameters();
			SetInputParameter("@Criteria", SqlDbType.NVarChar, criteria);
			SetInputParameter("@SiteGroupId", SqlDbType.NVarChar, siteGroupId);
			SetInputParameter("@MaxRows", SqlDbType.Int, maxRows);
			var reader = ExecuteStoredProc("GCUSP_GetMemberDetailsByCriteria");

			var retVal = new List<MemberDetails>();
			while (reader.Read())
			{
				MemberDetails details = ReadDataReaderWithFewFields(reader);
				retVal.Add(details);
			}
			reader.Close();
			return retVal;
		}

		/// <summary>
		/// Gets all status groups.
		/// </summary>
		/// <returns></returns>
		public List<StatusGroupInfo> GetAllStatusGroups()
		{
			ResetParameters();
			List<StatusGroupInfo> statusGroups = new List<StatusGroupInfo>();
			var reader = ExecuteStoredProc("GCUSP_GetStatusGroupList");
			while (reader.Read())
			{
				// Status group rows use the same "ID" and "StatusId" column names as members, so
				// the member constants are reused here.
				StatusGroupInfo details = new StatusGroupInfo()
				{
					ID = Convert.ToInt32(reader[MemberId]),
					Description = reader["Description"].ToString(),
					Status = reader[StatusId].ToString()
				};
				statusGroups.Add(details);
			}
			reader.Close();
			return statusGroups;
		}

		/// <summary>
		/// Retrieves a member list by a more complex search, with better restrictions.
		/// </summary>
		/// <param name="request">The request.</param>
		/// <returns></returns>
		public List<MemberDetails> ComplexSearch(MemberSearchRequest request)
		{
			ResetParameters();
			SetInputParameter("@Criteria", SqlDbType.NVarChar, request.Criteria);
			SetInputParameter("@MaxRows", SqlDbType.Int, request.MaxRows);
			SetInputParameter("@ExcludedStatusGroupIds", SqlDbType.NVarChar, request.ExcludedStatusGroupIds);

			StringBuilder sbfilterData = GetQualifiersXml(request.Qualifiers);
			SetInputParameter("@Qualifiers", SqlDbType.Xml, sbfilterData.ToString());
			var retVal = new List<MemberDetails>();
			// The reader is disposed by the using block even if reading a row throws.
			using (var reader = ExecuteStoredProc("GCUSP_MemberSearch_Complex"))
			{
				while (reader.Read())
				{
					retVal.Add(ReadDataReaderWithFewFields(reader));
				}
			}
			return retVal;
		}

		/// <summary>
		/// Retrieves a specific member and returns extra data about the card
		/// </summary>
		/// <param name="cardId">The card id.</param>
		/// <returns></returns>
		public MemberDetails RetrieveWithCardStatus(string cardId)
		{
			MemberDetails retVal = null;
			ResetParameters();
			SetInputParameter("@ID", SqlDbType.NVarChar, cardId);
			// The lost-cards table is checked first. A hit returns a partial MemberDetails holding
			// only the member id, lost date and stolen flag, not the full member details.
			var reader = ExecuteCommand("SELECT MemberID,RaisedDate FROM [dbo].LostCards WHERE LostCards.[ID] = @ID"); 
			if (reader.Read())
			{
				retVal = new MemberDetails();
				retVal.MemberId = Convert.ToInt32(reader["MemberID"]);
				retVal.CardLostDate = Convert.ToDateTime(reader["RaisedDate"]);
				retVal.IsCardStolen = true;
				// The object is marked Loaded even though only these three fields are filled.
				retVal.DataState = DataState.Loaded;
			}
			reader.Close();
			if (retVal != null)
			{
				return retVal;
			}
			// The card is not in the lost-cards table, so the member is looked up through the
			// normal card path.
			return (Retrieve(cardId));
		}


		/// <summary>
		/// Retrieves a specific member.
		/// </summary>
		/// <param name="cardId">The card id.</param>
		/// <returns></returns>
		public MemberDetails Retrieve(string cardId)
		{
			// If the card matches no member, 0 stays in place and Retrieve(0) is called. The
			// result is then whatever Retrieve returns for id 0, usually an empty MemberDetails.
			var retVal = 0;
			ResetParameters();
			SetInputParameter("@CardID", SqlDbType.NVarChar, cardId);
			var reader = ExecuteStoredProc("GCUSP_GetMemberByCardId");
			if (reader.Read())
			{
				retVal = Convert.ToInt32(reader[MemberId]);
			}
			reader.Close();
			return Retrieve(retVal);
		}

		/// <summary>
		/// Retrieves a specific member. If the member doesn't exist it may return null. No error is thrown.
		/// </summary>
		/// <param name="cardId">The card id.</param>
		/// <returns></returns>
		public MemberDetails RetrieveOrDieTrying(string cardId)
		{
			// -1 marks "card not found". An id of 0 returned by the procedure still counts as
			// found, because the check is >= 0.
			int retVal = - 1;
			ResetParameters();
			SetInputParameter("@CardID", SqlDbType.NVarChar, cardId);
			var reader = ExecuteStoredProc("GCUSP_GetMemberByCardId");
			if (reader.Read())
			{
				retVal = Convert.ToInt32(reader[MemberId]);
			}
			reader.Close();
			if (retVal >= 0)
			{
				return Retrieve(retVal);
			}
			// Null is returned only when the card lookup produced no row.
			return null;
		}

		/// <summary>
		/// Adds a collection of members.
		/// </summary>
		/// <param name="members">The members.</param>
		/// <returns></returns>
		public bool AddMembers(List<MemberDetails> members)
        {
        	// No transaction is started here. Any rollback only affects a transaction the caller
        	// already opened on this connection, and members added before a failure are not undone
        	// otherwise.
        	try
			{
				foreach (var member in members)
				{
					AddNewMember(member);
				}
            }
            catch (Exception ex)
            {
                // Errors are logged and reported as false rather than rethrown.
                AppException.LogError("Error in AddMembers", ex);
                RollbackSqlTransaction();
                CloseConnection();
				return false;
            }
			return true;
        }

		/// <summary>
		/// Adds a new linked member, taking into consideration main member details, 
		/// along with pref/subs/user fields and all kinds of other stuff
		/// </summary>
		/// <param name="member">The member.</param>
		/// <param name="userfields">The userfields.</param>
		/// <param name="preferences">The preferences.</param>
		/// <param name="subs">The subs.</param>
		/// <param name="linkedMember">The linked member.</param>
		/// <returns></returns>
		/// <exception cref="System.Exception">member preference not added</exception>
		public MemberDetails AddLinkMember(MemberDetails member, List<MemberUserFields> userfields
														, MemberPreferences preferences, List<SubscriptionDetails> subs, MemberDetails linkedMember)
        {
			try
			{
	            // The transaction is opened before the member insert so that the member,
	            // preferences, user fields, subscriptions and primary flag all commit or roll back
	            // together.
	            StartTransaction();
	            member = AddNewMember(member);
	            // The preferences need the id produced by the insert, so AddNewMember must run
	            // first.
	            preferences.MemberId = member.MemberId;
	
				if (!AddMemberPreferences(preferences)) throw new Exception("member preference not added");
				if (!UpdateMemberUserFields(member.MemberId, userfields, true)) throw new Exception("member userfields not added");
				
				// Subscriptions is built from this object to share its connection, and with it the
				// open transaction.
				var subsData = new Subscriptions(this);
	            foreach (var sub in subs)
	            {
	                subsData.AddSubscriptionToLink(sub, member.MemberId, member.SiteId);
	            }
	            //update main member if not already a primary member
	            if (linkedMember.PrimaryMemberInd == 0)
	            {
	                linkedMember.PrimaryMemberInd = 1;
	                UpdateMember(linkedMember);
				}
	            // Commit must come before closing the connection; closing first would leave the
	            // work uncommitted.
	            CommitSqlTransaction();
	            CloseConnection();
	            return member;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in AddLinkMember", ex);
                RollbackSqlTransaction();
                CloseConnection();
                // The exception is rethrown after rollback, so callers see the failure, unlike
                // AddMembers.
                throw;
            }
        }

		/// <summary>
		/// Links the existing member.
		/// </summary>
		/// <param name="member">The member.</param>
		/// <param name="subs">The subs.</param>
		/// <param name="linkMember">The link member.</param>
		/// <returns></returns>
		public MemberDetails LinkExistingMember(MemberDetails member, List<SubscriptionDetails> subs, MemberDetails linkMember)
		{
			try
			{
				// The member update and subscription links share one transaction.
				StartTransaction();
				UpdateMember(member);
				var subData = new Subscriptions(this);
				foreach (var sub in subs)
				{
					subData.AddSubscriptionToLink(sub, member.MemberId, member.SiteId);
				}
				//update main member if not already a primary member
				if (linkMember.PrimaryMemberInd == 0)
				{
					linkMember.PrimaryMemberInd = 1;
					UpdateMember(linkMember);
				}
				CommitSqlTransaction();
				CloseConnection();
				return member;
			}
			catch (Exception ex)
			{
				AppException.LogError("Error in LinkExistingMember", ex);
				RollbackSqlTransaction();
				CloseConnection();
				throw;
			}
        }
        

		/// <summary>
		/// Updates the link details.
		/// </summary>
		/// <param name="member">The member.</param>
		/// <param name="subs">The subs.</param>
		/// <returns></returns>
		public MemberDetails UpdateLinkDetails(MemberDetails member, List<SubscriptionDetails> subs)
        {
            try
            {
                StartTransaction();
                UpdateMember(member);
                var subData = new Subscriptions(this);
                
                // IgnorePrimarySubsInd 0 adds or updates each link subscription; any other value
                // removes the given subscriptions instead.
                if (member.IgnorePrimarySubsInd == 0)
                {
                    //not ignoring them so add or update main link subs
                    foreach (var sub in subs)
                    {
                        subData.AddSubscriptionToLink(sub, member.MemberId, member.SiteId);
                    }
                }
                else
                {
                    foreach (var sub in subs)
                    {
                        subData.RemoveLinkSubscription(sub);
                    }
                }

                CommitSqlTransaction();
                CloseConnection();
                return member;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in UpdateLinkDetails", ex);
                RollbackSqlTransaction();
                CloseConnection();
                throw;
            }
        }

		/// <summary>
		/// Adds the new member.
		/// WARNING! This member uses the CTOR method, not the start up from the DB, 
		/// so make sure to fill in ALL required paramaters for IDs, instead of just Descriptions
		/// </summary>
		/// <param name="member">The member.</param>
		/// <returns></returns>
		public MemberDetails AddNewMember(MemberDetails member)
        {
			// This clears parameters left from any earlier call on the shared object, since
			// AddMembers calls this method repeatedly.
			ResetParameters();
			//Parameters are in alphabetical order
            SetInputParameter("@BirthDate", SqlDbType.DateTime, newDateToNullableDate(member.BirthDate));
            SetInputParameter("@CardID", SqlDbType.NVarChar, 25, member.CardId);
            SetInputParameter("@CardRequiredInd", SqlDbType.TinyInt, member.CardRequiredInd);
            SetInputParameter("@FirstNames", SqlDbType.NVarChar, 25,member.FirstNames);
            SetInputParameter("@HomeCountry", SqlDbType.NVarChar, 25, member.HomeCountry);
            SetInputParameter("@HomeEmail", SqlDbType.NVarChar, 255, member.HomeEmail);
            SetInputParameter("@HomeFax", SqlDbType.NVarChar, 50, member.HomeFax);
            SetInputParameter("@HomeLocality", SqlDbType.NVarChar, 75, member.HomeLocality);
            SetInputParameter("@HomePostCode", SqlDbType.NVarChar, 25, member.HomePostCode);
            SetInputParameter("@HomeProperty", SqlDbType.NVarChar, 75, member.HomeProperty);
            SetInputParameter("@HomeRegion", SqlDbType.NVarChar, 75, member.HomeRegion);
            SetInputParameter("@HomeStreet", SqlDbType.NVarChar, 75, member.HomeStreet);
            SetInputParameter("@HomeTelephone", SqlDbType.NVarChar, 50, member.HomeTelephone);
            SetInputParameter("@HomeTelephoneTAPI", SqlDbType.NVarChar, 50, member.HomeTelephoneTAPI);
            SetInputParameter("@HomeTown", SqlDbType.NVarChar, 75, member.HomeTown);
            SetInputParameter("@LastName", SqlDbType.NVarChar, 25, member.LastName);
            SetInputParameter("@LinkedTo", SqlDbType.Int, member.LinkedTo);
            SetInputParameter("@LoyaltyPoints", SqlDbType.Int, member.LoyaltyPoints);
            SetInputParameter("@MobileTelephone", SqlDbType.NVarChar, 50, member.MobileTelephone);
            SetInputParameter("@MobileTelephoneTAPI", SqlDbType.NVarChar, 50, member.MobileTelephoneTAPI);
            SetInputParameter("@PictureTakenInd", SqlDbType.TinyInt, member.PictureTakenInd);
            SetInputParameter("@PIN", SqlDbType.SmallInt, member.Pin);
            SetInputParameter("@PreferredLockerID", SqlDbType.NVarChar, 15, member.PrefferedLockerId);
            SetInputParameter("@PriceLevelID", SqlDbType.NVarChar, 15,  member.priceLevelId);
            SetInputParameter("@PrimaryAddressInd", SqlDbType.TinyInt, member.PrimaryAddressInd);
            SetInputParameter("@Salutation", SqlDbType.NVarChar, 25, member.Salutation);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, 15, member.SiteId);
            SetInputParameter("@SmartCardUpdateInd", SqlDbType.TinyInt, member.SmartCardUpdateInd);
            SetInputParameter("@StatusID", SqlDbType.NVarChar, 15, member.StatusId);
            SetInputParameter("@TitleID", SqlDbType.NVarChar, 15, member.TitleId);
            SetInputParameter("@UserID", SqlDbType.NVarChar, 15, member.UserID);
            SetInputParameter("@WorkCompany", SqlDbType.NVarChar, 50, member.WorkCompany);
            SetInputParameter("@WorkCountry", SqlDbType.NVarChar, 25, member.WorkCountry);
            SetInputParameter("@WorkDepartment", SqlDbType.NVarChar, 50, member.WorkDepartment);
            SetInputParameter("@WorkEmail", SqlDbType.NVarChar, 50, member.WorkEmail);
            SetInputParameter("@WorkFax", SqlDbType.NVarChar, 50, member.WorkFax);
            SetInputParameter("@WorkJobTitle", SqlDbType.NVarChar, 50, member.WorkJobTitle);
            SetInputParameter("@WorkLocality", SqlDbType.NVarChar, 75, member.WorkLocality);
            SetInputParameter("@WorkPostCode", SqlDbType.NVarChar, 25, member.WorkPostcode);
            SetInputParameter("@WorkProperty", SqlDbType.NVarChar, 75, member.WorkProperty);
            SetInputParameter("@WorkRegion", SqlDbType.NVarChar, 75, member.WorkRegion);
            SetInputParameter("@WorkStreet", SqlDbType.NVarChar, 75, member.WorkStreet);
            SetInputParameter("@WorkTelephone", SqlDbType.NVarChar, 50, member.WorkTelephone);
            SetInputParameter("@WorkTelephoneExtension", SqlDbType.NVarChar, 25, member.WorkTelephoneExt);
            SetInputParameter("@WorkTelephoneTAPI", SqlDbType.NVarChar, 50, member.WorkTelephoneTAPI);
            SetInputParameter("@WorkTown", SqlDbType.NVarChar, 75, member.WorkTown);
        
            SetInputParameter("@CorporateContactInd", SqlDbType.TinyInt, member.CorporateContactInd);
            SetInputParameter("@CorporateID", SqlDbType.Int, member.CorporateID);
            SetInputParameter("@PrimaryMemberInd", SqlDbType.TinyInt, member.PrimaryMemberInd);
            SetInputParameter("@IgnorePrimarySubsInd", SqlDbType.TinyInt, member.IgnorePrimarySubsInd);
            SetInputParameter("@InheritHomeAddress", SqlDbType.NVarChar, 1, member.InheritHomeAddress);
            SetInputParameter("@InheritWorkAddress", SqlDbType.NVarChar, 1, member.InheritWorkAddress);
            SetInputParameter("@CorporatePrimaryContactInd", SqlDbType.TinyInt, member.CorporatePrimaryContactInd);
            SetInputParameter("@IgnoreCorporateSubsInd", SqlDbType.TinyInt, member.IgnoreCorporateSubsInd);
            SetInputParameter("@InheritCCWorkAddress", SqlDbType.NVarChar, 1, member.InheritCCWorkAddress);

			// The optional parameters below are only sent when set, so the procedure's defaults
			// apply otherwise.
			if (!string.IsNullOrEmpty(member.StatusIdSelected))
			{
				SetInputParameter("@StatusIdSelected", SqlDbType.NVarChar, 15, member.StatusIdSelected);
			}

			if (member.JoinDateSelected.HasValue)
			{
				SetInputParameter("@JoinDateSelected", SqlDbType.DateTime, member.JoinDateSelected);
			}

			// A card id prefix asks the procedure to generate the card id from that prefix.
			if (!string.IsNullOrEmpty(member.CardIdPrefixToGenerate))
			{
				SetInputParameter("@CardIDPrefixToGenerate", SqlDbType.NVarChar, 25, member.CardIdPrefixToGenerate);
			}

			MemberDetails retVal = new MemberDetails();
			var dt = ExecuteDataTable("GCUSP_CreateMember", CommandType.StoredProcedure);
			// The returned member is read from the procedure's result, so it carries the values
			// stored in the database rather than the input object.
			retVal = ReadDataTable(dt);
			return retVal;
        }
		#endregion  
	}
}
