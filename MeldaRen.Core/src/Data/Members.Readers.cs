/*
 * Maps member rows from SQL Server into MemberDetails objects, and writes account details and
 * preferred-site changes through stored procedures on this Members object. AddMemberAccountDetails
 * masks each plain value that has an encrypted counterpart, fills the parameter set and runs
 * GCUSP_AddMemberAccountDetails. UpdateMemberPreferredSite and CheckMember follow the same order:
 * reset, set, then execute. ReadDataReader and ReadDataTable build a full MemberDetails from the
 * current reader row or the first table row; ReadDataReaderWithFewFields builds a partial one from
 * a lighter result set; ReadDataReaderCorporate keeps only four corporate fields. The three
 * MemberDetails readers read optional columns only behind FieldExists or Columns.Contains, and
 * they mark each object they return as DataState.Loaded.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using System.Data;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    public partial class Members : BaseDataObject, IMembersData
    {
        #region DataAccess Functions
        /// <summary>
        /// Add user account deatils to GCMemberAccountDetails table.
        /// Basically, bank account, debit card and credit card details.
        /// </summary>
        /// <param name="accountDetails"></param>
        /// <param name="action"></param>
        public bool AddMemberAccountDetails(AccountDetails accountDetails, AccountDetails.Actions action)
        {
            // Clears the parameter set before the SetInputParameter calls below fill it for this
            // call; UpdateMemberPreferredSite and CheckMember start the same way.
            this.ResetParameters();
            // accountNumber stays empty when neither AccountNumber nor CardNumber is given, so
            // @AccNumber is then sent as an empty string rather than null.
            string accountNumber = string.Empty;
            // A bank account number takes priority over a card number: if both are set, only
            // AccountNumber reaches @AccNumber, though the card's encrypted form still goes to
            // @EncryptedCardNumber.
            if (!string.IsNullOrEmpty(accountDetails.AccountNumber))
            {
                // When an encrypted copy exists, the readable value sent as @AccNumber is the
                // masked form, and the full value travels only as @EncryptedAccountNumber.
                // Example: with both AccountNumber and EncryptedAccountNumber set,
                // GetMaskedAccountNumber(AccountNumber) is used; with EncryptedAccountNumber
                // empty, AccountNumber goes unchanged.
                if (!string.IsNullOrEmpty(accountDetails.EncryptedAccountNumber))
                {
                    accountNumber = GetMaskedAccountNumber(accountDetails.AccountNumber);
                }
                else
                {
                    accountNumber = accountDetails.AccountNumber;
                }
            }
            else if (!string.IsNullOrEmpty(accountDetails.CardNumber))
            {
                // The same rule applies to cards, used only when AccountNumber is empty: a card
                // number with an encrypted copy goes through GetCardNumberMasked, otherwise it is
                // sent as given.
                if (!string.IsNullOrEmpty(accountDetails.EncryptedCardNumber))
                {
                    accountNumber = GetCardNumberMasked(accountDetails.CardNumber);
                }
                else
                {
                    accountNumber = accountDetails.CardNumber;
                }
            }

            // These masking steps assign back onto accountDetails, so they must run before the
            // SetInputParameter calls that read SortCode, IBAN, BIC and ExpiryDate; moved after
            // them, the plain values would be sent instead.
            if (!string.IsNullOrEmpty(accountDetails.EncryptedSortCode))
            {
                accountDetails.SortCode = GetMaskedSortCode(accountDetails.SortCode);
            }

            if (!string.IsNullOrEmpty(accountDetails.EncryptedIBAN))
            {
                accountDetails.IBAN = GetIBANMasked(accountDetails.IBAN);
            }
            if (!string.IsNullOrEmpty(accountDetails.EncryptedBIC))
            {
                accountDetails.BIC = GetBICMasked(accountDetails.BIC);
            }

            // This runs before the @ExpiryDate parameter is built, and that parameter reads the
            // property just overwritten here.
            if (!string.IsNullOrEmpty(accountDetails.EncryptedExpiryDate))
            {
                // mask this out with NULLDATETIME vs real expiry
                accountDetails.ExpiryDate = VbNullDateTime;
            }


            // MemberID goes as VarChar and EftSystemId as Int; each parameter name has to match
            // one declared by GCUSP_AddMemberAccountDetails.
            this.SetInputParameter("@MemberID", System.Data.SqlDbType.VarChar, accountDetails.MemberId);
            this.SetInputParameter("@EftSystemId", System.Data.SqlDbType.Int, accountDetails.EftSystemId);
            // AccountName and Reference fall back to an empty string when null, whereas SortCode,
            // BankCode, BIC and IBAN are passed as they are, null included.
            this.SetInputParameter("@AccName", System.Data.SqlDbType.VarChar, accountDetails.AccountName ?? string.Empty);
            this.SetInputParameter("@AccNumber", System.Data.SqlDbType.VarChar, accountNumber);
            // A missing AuddisAction is sent as 0; a set one is cast to its integer value for the
            // TinyInt parameter.
            this.SetInputParameter("@AuddisAction", System.Data.SqlDbType.TinyInt, accountDetails.AuddisAction.HasValue ? (Int32)accountDetails.AuddisAction.Value : 0);
            // IssueNumber is sent as text: a value of 3 becomes "3", and no value becomes an empty
            // string.
            this.SetInputParameter(
                "@IssueNumber",
                System.Data.SqlDbType.VarChar,
                (accountDetails.IssueNumber.HasValue ? accountDetails.IssueNumber.ToString() : string.Empty)
                );
            // A missing StartDate or ExpiryDate is sent as VbNullDateTime rather than as a
            // database NULL.
            this.SetInputParameter(
                "@StartDate", 
                System.Data.SqlDbType.DateTime,
                (accountDetails.StartDate == null ? VbNullDateTime : (DateTime)accountDetails.StartDate)
                );
            this.SetInputParameter(
                "@ExpiryDate",
                System.Data.SqlDbType.DateTime,
                (accountDetails.ExpiryDate == null ? VbNullDateTime : (DateTime)accountDetails.ExpiryDate)
                );
            this.SetInputParameter("@AccSortCode", System.Data.SqlDbType.VarChar, accountDetails.SortCode);
            this.SetInputParameter("@Reference", System.Data.SqlDbType.VarChar, accountDetails.Reference ?? string.Empty);
            // Only an explicit true gives 1; false and no value both give 0.
            this.SetInputParameter(
                "@NewInstructionInd",
                System.Data.SqlDbType.Int,
                (accountDetails.NewInstruction.HasValue && accountDetails.NewInstruction.Value ? 1 : 0)
                );
            // The Actions value is passed as the enum itself, with the parameter declared TinyInt.
            this.SetInputParameter("@Action", System.Data.SqlDbType.TinyInt, action);
            this.SetInputParameter("@BankCode", System.Data.SqlDbType.VarChar, accountDetails.BankCode);
            this.SetInputParameter("@BIC", SqlDbType.VarChar, accountDetails.BIC);
            this.SetInputParameter("@IBAN", SqlDbType.VarChar, accountDetails.IBAN);
            // Only the date part of SignatureDate is sent, so a signature at 14:30 on a given day
            // goes as midnight of that day; no value gives VbNullDateTime.
            this.SetInputParameter(
                "@SignatureDate",
                System.Data.SqlDbType.DateTime,
                (!accountDetails.SignatureDate.HasValue ? VbNullDateTime : ((DateTime)accountDetails.SignatureDate).Date)
                );
            
            // The encrypted values are sent as given, as NVarChar, alongside the masked plain
            // values above.
            this.SetInputParameter("@EncryptedAccountNumber", System.Data.SqlDbType.NVarChar, accountDetails.EncryptedAccountNumber);
            this.SetInputParameter("@EncryptedSortCode", System.Data.SqlDbType.NVarChar, accountDetails.EncryptedSortCode);
            this.SetInputParameter("@EncryptedIBAN", SqlDbType.NVarChar, accountDetails.EncryptedIBAN);
            this.SetInputParameter("@EncryptedBIC", SqlDbType.NVarChar, accountDetails.EncryptedBIC);
            this.SetInputParameter("@EncryptedCardNumber", System.Data.SqlDbType.NVarChar, accountDetails.EncryptedCardNumber);
            this.SetInputParameter("@EncryptedExpiryDate", System.Data.SqlDbType.NVarChar, accountDetails.EncryptedExpiryDate);
            
            // result starts at -1, so if ExecuteStoredProc leaves it untouched the check below
            // yields false.
            int result = -1;
            ReturnValue l_RetVal = ExecuteStoredProc("GCUSP_AddMemberAccountDetails", ref result);
            // Both conditions must hold: a Success return value with result 0 or 2, for example,
            // still gives false.
            return (l_RetVal == ReturnValue.Success) && (result == 1);
        }
        #endregion

        #region Helper Functions
        /// <summary>
        /// Builds a MemberDetails from the row the reader is currently on, so the caller must
        /// already have called Read. Core columns are read unconditionally and must be present.
        /// Convert.ToString turns a NULL into an empty string, but the Int32, DateTime, Boolean and
        /// Byte conversions throw on NULL, so those columns must hold values. Optional columns
        /// further down are read only behind FieldExists, and a missing one leaves the property at
        /// its MemberDetails default.
        /// </summary>
        private MemberDetails ReadDataReader(SqlDataReader dr)
        {
            MemberDetails md = new MemberDetails()
            {
                CardId = System.Convert.ToString(dr[CardId]),
                CorporateContactInd = System.Convert.ToInt32(dr[CorporateContactInd]),
                CorporateID = System.Convert.ToInt32(dr[CorporateID]),
                CorporatePrimaryContactInd = System.Convert.ToInt32(dr[CorporatePrimaryContactInd]),
                IgnoreCorporateSubsInd = System.Convert.ToInt32(dr[IgnoreCorporateSubsInd]),
                AddedDate = System.Convert.ToDateTime(dr[AddedDate]),
                BirthDate = System.Convert.ToDateTime(dr[BirthDate])
            };

            // CardId is set again with the same value already assigned in the initializer above;
            // either assignment alone gives the same result.
            md.CardId = System.Convert.ToString(dr[CardId]);
            md.CardRequiredInd = System.Convert.ToBoolean(dr[CardRequiredInd]);
            md.FirstNames = System.Convert.ToString(dr[FirstNames]);
            // Names are read as stored and then every back tick becomes an apostrophe, so "a`b"
            // becomes "a'b"; LastName and Salutation get the same treatment below.
            if (!string.IsNullOrEmpty(md.FirstNames))
            {
                // Single quotes in the DB become 'back ticks' so need to change them back.
                md.FirstNames = md.FirstNames.Replace("`", "'");
            }

            md.LastName = System.Convert.ToString(dr[LastName]);
            if (!string.IsNullOrEmpty(md.LastName))
            {
                md.LastName = md.LastName.Replace("`", "'");
            }
            
            md.HomeCountry = System.Convert.ToString(dr[HomeCountry]);
            md.HomeEmail = System.Convert.ToString(dr[HomeEmail]);
            md.HomeFax = System.Convert.ToString(dr[HomeFax]);
            md.HomeLocality = System.Convert.ToString(dr[HomeLocality]);
            md.HomePostCode = System.Convert.ToString(dr[HomePostcode]);
            md.HomeProperty = System.Convert.ToString(dr[HomeProperty]);
            md.HomeRegion = System.Convert.ToString(dr[HomeRegion]);
            md.HomeStreet = System.Convert.ToString(dr[HomeStreet]);
            md.HomeTelephone = System.Convert.ToString(dr[HomeTelephone]);
            md.HomeTelephoneTAPI = System.Convert.ToString(dr[HomeTelephoneTAPI]);
            md.HomeTown = System.Convert.ToString(dr[HomeTown]);
            md.JoinDate = System.Convert.ToDateTime(dr[JoinDate]);
            md.LinkedTo = System.Convert.ToInt32(dr[LinkedTo]);
            md.LoyaltyPoints = System.Convert.ToInt32(dr[LoyaltyPoints]);
            md.MemberId = System.Convert.ToInt32(dr[MemberId]);
            md.PictureTakenInd = System.Convert.ToInt32(dr[PictureTakenInd]);
            md.Salutation = System.Convert.ToString(dr[Salutation]);
            if (!string.IsNullOrEmpty(md.Salutation))
            {
                md.Salutation = md.Salutation.Replace("`", "'");
            }

            // SiteId has to be read before the PreferredSiteID fallback further down copies it, so
            // the order of these two steps matters.
            md.SiteId = System.Convert.ToString(dr[SiteId]);
            md.SmartCardUpdateInd = System.Convert.ToInt32(dr[SmartCardUpdateInd]);
            md.IgnorePrimarySubsInd = System.Convert.ToInt32(dr[IgnorePrimarySubsInd]);
            md.InheritCCWorkAddress = System.Convert.ToString(dr[InheritCCWorkAddress]);
            md.InheritHomeAddress = System.Convert.ToString(dr[InheritHomeAddress]);
            md.InheritWorkAddress = System.Convert.ToString(dr[InheritWorkAddress]);
            md.MobileTelephone = System.Convert.ToString(dr[MobileTelephone]);
            md.MobileTelephoneTAPI = System.Convert.ToString(dr[MobileTelephoneTAPI]);
            // Nullable dates are tested for DBNull before conversion, because Convert.ToDateTime
            // cannot take DBNull; a NULL OnlineConsentDate becomes null.
            md.OnlineConsentDate =  DBNull.Value.Equals(dr[OnlineConsentDate])  ? (DateTime?)null: Convert.ToDateTime(dr[OnlineConsentDate]);
            // Convert.ToString turns a NULL guardian name into an empty string here, while the
            // ParentalConsentForOnlineServices copy below keeps it as null.
            md.OnlineConsentGuardianName = Convert.ToString(dr[OnlineConsentGuardianName]);
            // The privacy-policy columns are looked up by literal name rather than through a
            // column-name member; a NULL date gives null and a NULL indicator gives 0.
            md.PrivacyPolicySignedDate = DBNull.Value.Equals(dr["PrivacyPolicySignedDate"]) ? (DateTime?)null : Convert.ToDateTime(dr["PrivacyPolicySignedDate"]);
            md.PrivacyPolicySignedInd = DBNull.Value.Equals(dr["PrivacyPolicySignedInd"]) ? 0 : Convert.ToInt32(dr["PrivacyPolicySignedInd"]);
            // The byte is cast straight to PrimaryAddress with no range check, so any stored byte
            // becomes an enum value, whether or not it is a named member.
            md.PrimaryAddressInd = (MeldaRen.Core.Constants.Members.PrimaryAddress)System.Convert.ToByte(dr[PrimaryAddressInd]);
            md.PrimaryMemberInd = System.Convert.ToInt32(dr[PrimaryMemberInd]);
            md.TitleId = System.Convert.ToString(dr[TitleId]);
            md.priceLevelId = System.Convert.ToString(dr[PriceLevelId]);
            md.StatusId = System.Convert.ToString(dr[StatusId]);
            md.UserID = System.Convert.ToString(dr[UserId]);
            md.WebLoginAttempts = System.Convert.ToInt32(dr[WebLoginAttempts]);
            md.PrefferedLockerId = System.Convert.ToString(dr[PrefferedLockerId]);
            // If reading InfringementPriceLevelID fails, the error is logged, the property is left
            // unset, and the rest of the row is still read.
            try
            {
                md.InfringementPriceLevelID = System.Convert.ToString(dr[InfringementPriceLevelID]);
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in Members.ReadDataReader", ex);
            }

            // Builds the consent object from the same two columns read above; here a NULL name
            // stays null instead of becoming an empty string.
            md.ParentalConsentForOnlineServices = new ParentalConsentForOnlineServices
            {
                GuardianName = DBNull.Value.Equals(dr[OnlineConsentGuardianName]) ? null : Convert.ToString(dr[OnlineConsentGuardianName]),
                ConsentDate = DBNull.Value.Equals(dr[OnlineConsentDate]) ? (DateTime?)null : Convert.ToDateTime(dr[OnlineConsentDate]),
            };

            md.WorkTelephone = System.Convert.ToString(dr[WorkTelephone]);
            md.WorkCompany = System.Convert.ToString(dr[WorkCompany]);
            md.WorkDepartment = System.Convert.ToString(dr[WorkDepartment]);
            md.WorkCountry = System.Convert.ToString(dr[WorkCountry]);
            md.WorkEmail = System.Convert.ToString(dr[WorkEmail]);
            md.WorkFax = System.Convert.ToString(dr[WorkFax]);
            md.WorkJobTitle = System.Convert.ToString(dr[WorkJobTitle]);
            md.WorkLocality = System.Convert.ToString(dr[WorkLocality]);
            md.WorkPostcode = System.Convert.ToString(dr[WorkPostCode]);
            md.WorkProperty = System.Convert.ToString(dr[WorkProperty]);
            md.WorkRegion = System.Convert.ToString(dr[WorkRegion]);
            md.WorkStreet = System.Convert.ToString(dr[WorkStreet]);
            md.WorkTelephoneExt = System.Convert.ToString(dr[WorkTelephoneExt]);
            md.WorkTelephoneTAPI = System.Convert.ToString(dr[WorkTelephoneTAPI]);
            md.WorkTown = System.Convert.ToString(dr[WorkTown]);
            md.LoginId = System.Convert.ToString(dr[LoginId]);
            md.Password = System.Convert.ToString(dr[Password]);
            md.Pin = System.Convert.ToInt32(dr[Pin]);

            if (dr.FieldExists(SecurePassword))
            {
                if (dr[SecurePassword] != null)
                {
                    md.SecurePassword = System.Convert.ToString(dr[SecurePassword]);
                }
            }
            
            if (dr.FieldExists(SecurePasswordSalt))
            {
                if (dr[SecurePassword] != null)
                {
                    md.SecurePasswordSalt = System.Convert.ToString(dr[SecurePasswordSalt]);
                }
            }

            md.Title = System.Convert.ToString(dr[Title]);
            // Gender is cast directly from the stored byte, unlike ReadDataReaderWithFewFields,
            // which maps specific codes through a switch.
            md.Gender = (GenderType)System.Convert.ToByte(dr[Gender]);

            // Allow for  the fact that this field may or may not exist.
            if (dr.FieldExists(PreferredSiteID))
            {
                md.PreferredSiteID = System.Convert.ToString(dr[PreferredSiteID]);
            }
            else
            {
                // Default to their current site for backwards compatibility.
                md.PreferredSiteID = md.SiteId;
            }

            if (dr.FieldExists(PriceLevelDescription))
            {
                if (dr[PriceLevelDescription] != null)
                {
                    md.PriceLevelDescription = System.Convert.ToString(dr[PriceLevelDescription]);
                }
            }
            if (dr.FieldExists(StatusDescription))
            {
                if (dr[StatusDescription] != null)
                {
                    md.StatusDescription = System.Convert.ToString(dr[StatusDescription]);
                }
            }

            // StatusDate is required even though it sits among the optional blocks, so a NULL or a
            // missing column there throws.
            md.StatusDate = System.Convert.ToDateTime(dr[StatusDate]);

            // For these optional byte columns, an absent column or a NULL leaves MainPhoneColumn
            // or MainEmailColumn at its default.
            if (dr.FieldExists(MainPhoneColumn))
            {
                if (dr[MainPhoneColumn] != DBNull.Value)
                {
                    md.MainPhoneColumn = System.Convert.ToByte(dr[MainPhoneColumn]);
                }
            }
            if (dr.FieldExists(MainEmailColumn))
            {
                if (dr[MainEmailColumn] != DBNull.Value)
                {
                    md.MainEmailColumn = System.Convert.ToByte(dr[MainEmailColumn]);
                }
            }
            // When the column exists but holds NULL, ForceBookingPaymentInd keeps its
            // MemberDetails default; only a missing column sets 0 explicitly.
            if (dr.FieldExists(ForceBookingPaymentInd))
            {
                if (dr[ForceBookingPaymentInd] != DBNull.Value)
                {
                    md.ForceBookingPaymentInd = System.Convert.ToInt32(dr[ForceBookingPaymentInd]);
                }
            }
            else
            {
                // default to false
                md.ForceBookingPaymentInd = 0;
            }

            if (dr.FieldExists(DateTimeChanged))
            {
                if (dr[DateTimeChanged] != DBNull.Value)
                {
                    md.DateTimeChanged = System.Convert.ToDateTime(dr[DateTimeChanged]);
                }
            }

            if (dr.FieldExists(SiteDescription))
            {
                if (dr[SiteDescription] != null)
                {
                    md.SiteDescription = System.Convert.ToString(dr[SiteDescription]);
                }
            }

            // Original_IgnorePrimarySubsInd is filled only when the column exists and is not NULL,
            // unlike IgnorePrimarySubsInd, which is read unconditionally above.
            if (dr.FieldExists(Original_IgnorePrimarySubsInd))
            {
                if (dr[Original_IgnorePrimarySubsInd] != DBNull.Value)
                {
                    md.Original_IgnorePrimarySubsInd = Convert.ToInt32(dr[Original_IgnorePrimarySubsInd]);
                }
            }

            if (dr.FieldExists(CanBookForOthersInd))
            {
                // The && short-circuits on NULL, so a NULL flag reads as false without reaching
                // Convert.ToBoolean; a missing column leaves the default.
                md.CanBookForOthersInd = (dr[CanBookForOthersInd] != DBNull.Value) && Convert.ToBoolean(dr[CanBookForOthersInd]);
            }
            // DefaultLinkedIDToBookFor keeps its default when the column is absent or NULL.
            if (dr.FieldExists(DefaultLinkedIDToBookFor))
            {
                if (dr[DefaultLinkedIDToBookFor] != DBNull.Value)
                {
                    md.DefaultLinkedIDToBookFor = Convert.ToInt32(dr[DefaultLinkedIDToBookFor]);
                }
            }

            if (dr.FieldExists(BlockLinkedBookingsInd))
            {
                md.BlockLinkedBookingsInd = (dr[BlockLinkedBookingsInd] != DBNull.Value) && Convert.ToBoolean(dr[BlockLinkedBookingsInd]);
            }

            // KioskLoginAttempts is read without a FieldExists guard, so every result set passed
            // to this method must carry it.
            md.KioskLoginAttempts = Convert.ToInt32(dr[KioskLoginAttempts]);

            // Marks the object as loaded from the database.
            md.DataState = DataState.Loaded;

            return md;
        }

        /// <summary>
        /// Maps only the first row of the table; further rows are ignored, and an empty table gives
        /// null, so callers must check the result. Optional columns are tested with
        /// dt.Columns.Contains. The fields read are fewer than ReadDataReader's: no consent,
        /// privacy-policy, booking, site-description or kiosk fields.
        /// </summary>
        private MemberDetails ReadDataTable(DataTable dt)
        {
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];

                MemberDetails md = new MemberDetails()
                {
                    CardId = System.Convert.ToString(dr[CardId]),
                    CorporateContactInd = System.Convert.ToInt32(dr[CorporateContactInd]),
                    CorporateID = System.Convert.ToInt32(dr[CorporateID]),
                    CorporatePrimaryContactInd = System.Convert.ToInt32(dr[CorporatePrimaryContactInd]),
                    IgnoreCorporateSubsInd = System.Convert.ToInt32(dr[IgnoreCorporateSubsInd]),
                    AddedDate = System.Convert.ToDateTime(dr[AddedDate]),
                    BirthDate = System.Convert.ToDateTime(dr[BirthDate])
                };

                md.CardId = System.Convert.ToString(dr[CardId]);
                md.CardRequiredInd = System.Convert.ToBoolean(dr[CardRequiredInd]);
                // Names and salutation are copied as stored here, without the
                // back-tick-to-apostrophe replacement that ReadDataReader applies.
                md.FirstNames = System.Convert.ToString(dr[FirstNames]);
                md.LastName = System.Convert.ToString(dr[LastName]);
                md.HomeCountry = System.Convert.ToString(dr[HomeCountry]);
                md.HomeEmail = System.Convert.ToString(dr[HomeEmail]);
                md.HomeFax = System.Convert.ToString(dr[HomeFax]);
                md.HomeLocality = System.Convert.ToString(dr[HomeLocality]);
                md.HomePostCode = System.Convert.ToString(dr[HomePostcode]);
                md.HomeProperty = System.Convert.ToString(dr[HomeProperty]);
                md.HomeRegion = System.Convert.ToString(dr[HomeRegion]);
                md.HomeStreet = System.Convert.ToString(dr[HomeStreet]);
                md.HomeTelephone = System.Convert.ToString(dr[HomeTelephone]);
                md.HomeTelephoneTAPI = System.Convert.ToString(dr[HomeTelephoneTAPI]);
                md.HomeTown = System.Convert.ToString(dr[HomeTown]);
                md.JoinDate = System.Convert.ToDateTime(dr[JoinDate]);
                md.LinkedTo = System.Convert.ToInt32(dr[LinkedTo]);
                md.LoyaltyPoints = System.Convert.ToInt32(dr[LoyaltyPoints]);
                md.MemberId = System.Convert.ToInt32(dr[MemberId]);
                md.PictureTakenInd = System.Convert.ToInt32(dr[PictureTakenInd]);
                md.Salutation = System.Convert.ToString(dr[Salutation]);
                md.SiteId = System.Convert.ToString(dr[SiteId]);
                md.SmartCardUpdateInd = System.Convert.ToInt32(dr[SmartCardUpdateInd]);
                md.IgnorePrimarySubsInd = System.Convert.ToInt32(dr[IgnorePrimarySubsInd]);
                md.InheritCCWorkAddress = System.Convert.ToString(dr[InheritCCWorkAddress]);
                md.InheritHomeAddress = System.Convert.ToString(dr[InheritHomeAddress]);
                md.InheritWorkAddress = System.Convert.ToString(dr[InheritWorkAddress]);
                md.MobileTelephone = System.Convert.ToString(dr[MobileTelephone]);
                md.MobileTelephoneTAPI = System.Convert.ToString(dr[MobileTelephoneTAPI]);
                md.PrimaryAddressInd = (MeldaRen.Core.Constants.Members.PrimaryAddress)System.Convert.ToByte(dr[PrimaryAddressInd]);
                md.PrimaryMemberInd = System.Convert.ToInt32(dr[PrimaryMemberInd]);
                md.TitleId = System.Convert.ToString(dr[TitleId]);
                md.priceLevelId = System.Convert.ToString(dr[PriceLevelId]);
                md.StatusId = System.Convert.ToString(dr[StatusId]);
                md.UserID = System.Convert.ToString(dr[UserId]);
                md.WebLoginAttempts = System.Convert.ToInt32(dr[WebLoginAttempts]);
                md.PrefferedLockerId = System.Convert.ToString(dr[PrefferedLockerId]);
                // As in ReadDataReader, a failure here is logged under this method's name and
                // loading continues.
                try
                {
                    md.InfringementPriceLevelID = System.Convert.ToString(dr[InfringementPriceLevelID]);
                }
                catch (Exception ex)
                {
                    AppException.LogError("Error in Members.ReadDataTable", ex);
                }

                md.WorkTelephone = System.Convert.ToString(dr[WorkTelephone]);
                md.WorkCompany = System.Convert.ToString(dr[WorkCompany]);
                md.WorkDepartment = System.Convert.ToString(dr[WorkDepartment]);
                md.WorkCountry = System.Convert.ToString(dr[WorkCountry]);
                md.WorkEmail = System.Convert.ToString(dr[WorkEmail]);
                md.WorkFax = System.Convert.ToString(dr[WorkFax]);
                md.WorkJobTitle = System.Convert.ToString(dr[WorkJobTitle]);
                md.WorkLocality = System.Convert.ToString(dr[WorkLocality]);
                md.WorkPostcode = System.Convert.ToString(dr[WorkPostCode]);
                md.WorkProperty = System.Convert.ToString(dr[WorkProperty]);
                md.WorkRegion = System.Convert.ToString(dr[WorkRegion]);
                md.WorkStreet = System.Convert.ToString(dr[WorkStreet]);
                md.WorkTelephoneExt = System.Convert.ToString(dr[WorkTelephoneExt]);
                md.WorkTelephoneTAPI = System.Convert.ToString(dr[WorkTelephoneTAPI]);
                md.WorkTown = System.Convert.ToString(dr[WorkTown]);
                md.LoginId = System.Convert.ToString(dr[LoginId]);
                md.Password = System.Convert.ToString(dr[Password]);
                md.Pin = System.Convert.ToInt32(dr[Pin]);

                if (dt.Columns.Contains(SecurePassword))
                {
                    if (dr[SecurePassword] != null)
                    {
                        md.SecurePassword = System.Convert.ToString(dr[SecurePassword]);
                    }
                }
                if (dt.Columns.Contains(SecurePasswordSalt))
                {
                    if (dr[SecurePassword] != null)
                    {
                        md.SecurePasswordSalt = System.Convert.ToString(dr[SecurePasswordSalt]);
                    }
                }

                md.Title = System.Convert.ToString(dr[Title]);
                md.Gender = (GenderType)System.Convert.ToByte(dr[Gender]);

                // Allow for the fact that this field may or may not exist.
                if (dt.Columns.Contains(PreferredSiteID))
                {
                    // When the column is present, its value is used even if it differs from
                    // SiteId; otherwise the fallback copies the SiteId read earlier in this
                    // method.
                    md.PreferredSiteID = System.Convert.ToString(dr[PreferredSiteID]);
                }
                else
                {
                    // Default to their current site for backwards compatibility.
                    md.PreferredSiteID = md.SiteId;
                }

                if (dt.Columns.Contains(PriceLevelDescription))
                {
                    if (dr[PriceLevelDescription] != null)
                    {
                        md.PriceLevelDescription = System.Convert.ToString(dr[PriceLevelDescription]);
                    }
                }
                if (dt.Columns.Contains(StatusDescription))
                {
                    if (dr[StatusDescription] != null)
                    {
                        md.StatusDescription = System.Convert.ToString(dr[StatusDescription]);
                    }
                }

                md.StatusDate = System.Convert.ToDateTime(dr[StatusDate]);

                if (dt.Columns.Contains(MainPhoneColumn))
                {
                    if (dr[MainPhoneColumn] != DBNull.Value)
                    {
                        md.MainPhoneColumn = System.Convert.ToByte(dr[MainPhoneColumn]);
                    }
                }
                if (dt.Columns.Contains(MainEmailColumn))
                {
                    if (dr[MainEmailColumn] != DBNull.Value)
                    {
                        md.MainEmailColumn = System.Convert.ToByte(dr[MainEmailColumn]);
                    }
                }
                if (dt.Columns.Contains(DateTimeChanged))
                {
                    if (dr[DateTimeChanged] != DBNull.Value)
                    {
                        md.DateTimeChanged = System.Convert.ToDateTime(dr[DateTimeChanged]);
                    }
                }

                md.DataState = DataState.Loaded;

                return md;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Builds a lighter MemberDetails whose result set must carry only eleven columns:
        /// MemberId, the two name columns, birth date, status, home email, card, home postcode,
        /// home and mobile telephone, and loyalty points. Every other column is read only if
        /// FieldExists reports it, and anything absent keeps the MemberDetails default.
        /// </summary>
        private MemberDetails ReadDataReaderWithFewFields(SqlDataReader dr)
        {
            MemberDetails md = new MemberDetails();

            md.MemberId = System.Convert.ToInt32(dr[MemberId]);
            // Names are left as stored here, with no back-tick replacement.
            md.FirstNames = System.Convert.ToString(dr[FirstNames]);
            md.LastName = System.Convert.ToString(dr[LastName]);
            md.BirthDate = System.Convert.ToDateTime(dr[BirthDate]);
            md.StatusId = System.Convert.ToString(dr[StatusId]);
            md.HomeEmail = System.Convert.ToString(dr[HomeEmail]);
            md.CardId = System.Convert.ToString(dr[CardId]);
            md.HomePostCode = System.Convert.ToString(dr[HomePostcode]);
            md.HomeTelephone = System.Convert.ToString(dr[HomeTelephone]);
            md.MobileTelephone = System.Convert.ToString(dr[MobileTelephone]);
            md.LoyaltyPoints = System.Convert.ToInt32(dr[LoyaltyPoints]);

            // Title and StatusDescription go straight through Convert.ToString, so a NULL in
            // either becomes an empty string.
            if (dr.FieldExists(Title)) md.Title = System.Convert.ToString(dr[Title]);
            if (dr.FieldExists(StatusDescription)) md.StatusDescription = System.Convert.ToString(dr[StatusDescription]);
            // Stored codes 1 to 4 map to Female, Unknown, Other and PreferNotToSay; any other code
            // leaves Gender as MemberDetails initialised it. Example: 3 gives Other, while 0 or 7
            // change nothing.
            if (dr.FieldExists(Gender))
            {
                switch (System.Convert.ToInt32(dr[Gender]))
                {
                    case 1: md.Gender = GenderType.Female; break;
                    case 2: md.Gender = GenderType.Unknown; break;
                    case 3: md.Gender = GenderType.Other; break;
                    case 4: md.Gender = GenderType.PreferNotToSay; break;
                }
            }

            // Allow for  the fact that this field may or may not exist.
            if (dr.FieldExists(PreferredSiteID))
            {
                // When PreferredSiteID is absent, the fallback reads SiteId straight from the
                // reader, because md.SiteId is only assigned further down; if SiteId is absent
                // too, md.SiteId still holds its default.
                md.PreferredSiteID = System.Convert.ToString(dr[PreferredSiteID]);
            }
            else
            {
                // Default to their current site for backwards compatibility.
                md.PreferredSiteID = dr.FieldExists(SiteId) ? System.Convert.ToString(dr[SiteId]) : md.SiteId;
            }

            if (dr.FieldExists(Salutation))
            {
                md.Salutation = System.Convert.ToString(dr[Salutation]);
            }
            if (dr.FieldExists(PriceLevelId))
            {
                md.priceLevelId = System.Convert.ToString(dr[PriceLevelId]);
            }
            // A NULL here becomes an empty string through Convert.ToString.
            if (dr.FieldExists(PriceLevelDescription))
            {
                md.PriceLevelDescription = System.Convert.ToString(dr[PriceLevelDescription]);
            }
            if (dr.FieldExists(WorkEmail))
            {
                md.WorkEmail = System.Convert.ToString(dr[WorkEmail]);
            }
            if (dr.FieldExists(PictureTakenInd))
            {
                // PictureTakenInd is converted with ToInt16 here but with ToInt32 in the full
                // readers, so a stored value outside the Int16 range makes this call throw.
                md.PictureTakenInd = System.Convert.ToInt16(dr[PictureTakenInd]);
            }
            // SiteId is set only now, after the PreferredSiteID step above has already made its
            // choice.
            if (dr.FieldExists(SiteId))
            {
                md.SiteId = System.Convert.ToString(dr[SiteId]);
            }
            if (dr.FieldExists(WorkPostCode))
            {
                md.WorkPostcode = System.Convert.ToString(dr[WorkPostCode]);
            }
            if (dr.FieldExists(InfringementPriceLevelID))
            {
                md.InfringementPriceLevelID = System.Convert.ToString(dr[InfringementPriceLevelID]);
            }
            // A NULL ForceBookingPaymentInd and a missing column both leave the default here;
            // unlike ReadDataReader, there is no explicit 0 for the missing case.
            if (dr.FieldExists(ForceBookingPaymentInd))
            {
                if (dr[ForceBookingPaymentInd] != DBNull.Value)
                {
                    md.ForceBookingPaymentInd = System.Convert.ToInt32(dr[ForceBookingPaymentInd]);
                }
            }

            if (dr.FieldExists(SiteDescription))
            {
                if (dr[SiteDescription] != null)
                {
                    md.SiteDescription = System.Convert.ToString(dr[SiteDescription]);
                }
            }

            md.DataState = DataState.Loaded;

            return md;
        }

        /// <summary>
        /// Reads four columns from the current row into a CorporateMemberDetails and stores the
        /// member id in ID; no DataState is set here.
        /// </summary>
        private CorporateMemberDetails ReadDataReaderCorporate(SqlDataReader dr)
        {
            CorporateMemberDetails list = new CorporateMemberDetails();

            list.ID = System.Convert.ToInt32(dr[MemberId]);
            list.WorkCompany = System.Convert.ToString(dr[WorkCompany]);
            list.CorporatePrimaryContactInd = System.Convert.ToInt32(dr[CorporatePrimaryContactInd]);
            list.CorporateID = System.Convert.ToInt32(dr[CorporateID]);
            
            return list;
        }
        #endregion

        /// <summary>
        /// Update Member preferred SiteID
        /// </summary>
        /// <returns></returns>
        public bool UpdateMemberPreferredSite(int memberId,string preferredSiteID)
        {
            // rowsaffected is filled through ref by ExecuteStoredProc, and the result depends on
            // it alone: exactly 1 gives true, while 0 or 2 give false.
            int rowsaffected = 0;
            this.ResetParameters();

            this.SetInputParameter("@MemberId", System.Data.SqlDbType.Int, memberId);
            // The site id is declared as NVarChar with a size of 15.
            this.SetInputParameter("@PreferredSiteID", System.Data.SqlDbType.NVarChar, 15, preferredSiteID);

            this.ExecuteStoredProc("GCUSP_UpdateMemberPreferredSiteID", ref rowsaffected);

            return (rowsaffected == 1);
        }

        /// <summary>
        /// Passes first name, surname and birth date to GCUSP_CheckMember and reads its single
        /// scalar result through ExecuteScalar.
        /// </summary>
        public bool CheckMember(string firstname, string surname, DateTime birthDate)
        {
            try
            {
                bool exist = false;
                ResetParameters();
                SetInputParameter("@firstname", System.Data.SqlDbType.VarChar, firstname);
                SetInputParameter("@surname", System.Data.SqlDbType.VarChar, surname);
                SetInputParameter("@birthDate", System.Data.SqlDbType.DateTime, birthDate);
                object reader = ExecuteScalar("GCUSP_CheckMember");
                // The scalar's text is compared, so "1" or "5" gives true and only "0" gives
                // false.
                if (reader.ToString() != "0")
                {
                    exist = true ;
                }
                return exist;
            }
            catch (Exception ex)
            {
                // Failures reach the caller as a plain Exception carrying the caught message and
                // the caught exception's InnerException, not the caught exception itself.
                throw new Exception(ex.Message, ex.InnerException);
            }
            finally
            {
                // CloseConnection runs whether the query succeeded or threw, so this method always
                // leaves the connection closed; the other two writers here do not call it.
                CloseConnection();
            }
        }
    }
}
