/*
 * Defines the member record and several narrower shapes cut from it. One bundles the record with
 * picture text; others hold just loyalty points, corporate link fields, a status group row, or PIN
 * and password values. Counts of credential updates come back in CredentialsUpdated. None of these
 * classes runs logic: lists and nullable members stay null until a caller fills them, and
 * non-nullable dates default to DateTime.MinValue.
 */
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Members;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Carries one member's record between the data layer and the business objects. DataState tells
    /// whether the record was found (Loaded) or not (Empty).
    /// </summary>
    public class MemberDetails
    {
        public int MemberId { get; set; }
        public string CardId { get; set; }
        public DataState DataState { get; set; }
        public string FirstNames { get; set; }
        public string LastName { get; set; }
        public string Salutation { get; set; }
        public string Title { get; set; }
        public string TitleId { get; set; }
        public GenderType Gender { get; set; }
        public DateTime BirthDate { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime JoinDate { get; set; }
        /// <summary>
        /// Nullable partner of JoinDate, so null can mark it unset, which JoinDate, a plain
        /// DateTime, can only show as DateTime.MinValue.
        /// </summary>
        public DateTime? JoinDateSelected { get; set; }
        public DateTime StatusDate { get; set; }
        public string StatusId { get; set; }
        public string StatusIdSelected { get; set; }
        public string StatusDescription { get; set; }
        public string SiteId { get; set; }
        public string SiteDescription { get; set; }
        public string PreferredSiteID { get; set; }
        public string priceLevelId { get; set; }
        public string PriceLevelDescription { get; set; }
        public string InfringementPriceLevelID { get; set; }
        public string UserID { get; set; }
        public DateTime DateTimeChanged { get; set; }
        public int LinkedTo { get; set; }
        public int PrimaryMemberInd { get; set; }
        public int LoyaltyPoints { get; set; }
        public int PictureTakenInd { get; set; }
        public int SmartCardUpdateInd { get; set; }
        public bool CardRequiredInd { get; set; }
        public string CardIdPrefixToGenerate { get; set; }
        /// <summary>
        /// A plain DateTime, so an unset lost date reads DateTime.MinValue; IsCardStolen is a
        /// separate flag and is not tied to this date here.
        /// </summary>
        public DateTime CardLostDate { get; set; }
        public bool IsCardStolen { get; set; }
        /// <summary>
        /// Null until assigned, so check before iterating; CardId is held separately from this
        /// list.
        /// </summary>
        public List<MemberCard> AdditionalCards { get; set; }
        public int CorporateContactInd { get; set; }
        public int CorporateID { get; set; }
        public int CorporatePrimaryContactInd { get; set; }
        public int IgnoreCorporateSubsInd { get; set; }
        public int IgnorePrimarySubsInd { get; set; }
        /// <summary>
        /// Kept next to IgnorePrimarySubsInd so both values travel together; nothing in this class
        /// compares or syncs them.
        /// </summary>
        public int Original_IgnorePrimarySubsInd { get; set; }
        public string InheritCCWorkAddress { get; set; }
        public string InheritHomeAddress { get; set; }
        public string InheritWorkAddress { get; set; }
        public PrimaryAddress PrimaryAddressInd { get; set; }
        public string HomeProperty { get; set; }
        public string HomeStreet { get; set; }
        public string HomeLocality { get; set; }
        public string HomeTown { get; set; }
        public string HomeRegion { get; set; }
        public string HomePostCode { get; set; }
        public string HomeCountry { get; set; }
        public string HomeTelephone { get; set; }
        public string HomeTelephoneTAPI { get; set; }
        public string HomeFax { get; set; }
        public string HomeEmail { get; set; }
        public string MobileTelephone { get; set; }
        public string MobileTelephoneTAPI { get; set; }
        public string WorkCompany { get; set; }
        public string WorkDepartment { get; set; }
        public string WorkJobTitle { get; set; }
        public string WorkProperty { get; set; }
        public string WorkStreet { get; set; }
        public string WorkLocality { get; set; }
        public string WorkTown { get; set; }
        public string WorkRegion { get; set; }
        public string WorkPostcode { get; set; }
        public string WorkCountry { get; set; }
        public string WorkTelephone { get; set; }
        public string WorkTelephoneExt { get; set; }
        public string WorkTelephoneTAPI { get; set; }
        public string WorkFax { get; set; }
        public string WorkEmail { get; set; }
        /// <summary>
        /// Both are bytes, so values outside 0 to 255 cannot be stored.
        /// </summary>
        public byte MainPhoneColumn { get; set; }
        public byte MainEmailColumn { get; set; }
        public string LoginId { get; set; }
        /// <summary>
        /// Password and the SecurePassword and SecurePasswordSalt pair all travel as plain strings;
        /// this class does no hashing or comparison.
        /// </summary>
        public string Password { get; set; }
        public string SecurePassword { get; set; }
        public string SecurePasswordSalt { get; set; }
        /// <summary>
        /// An int, whereas MemberSecurityDetails.Pin is a string, so copying between them needs a
        /// conversion, and leading zeros are not kept in this one.
        /// </summary>
        public int Pin { get; set; }
        /// <summary>
        /// Web and kiosk attempts are counted separately; neither count is limited or reset in this
        /// class.
        /// </summary>
        public int WebLoginAttempts { get; set; }
        public int KioskLoginAttempts { get; set; }
        public string PrefferedLockerId { get; set; }
        /// <summary>
        /// An int flag kept apart from the nullable PrivacyPolicySignedDate; nothing here keeps the
        /// two in step.
        /// </summary>
        public int PrivacyPolicySignedInd { get; set; }
        public DateTime? PrivacyPolicySignedDate { get; set; }
        public ParentalConsentForOnlineServices ParentalConsentForOnlineServices { get; set; }
        /// <summary>
        /// Guardian name and date sit beside ParentalConsentForOnlineServices; the date is
        /// nullable, so it can be absent.
        /// </summary>
        public string OnlineConsentGuardianName { get; set; }
        public DateTime? OnlineConsentDate { get; set; }
        public bool CanBookForOthersInd { get; set; }
        /// <summary>
        /// Nullable, so null leaves no default linked member, while 0 would be a stored value.
        /// </summary>
        public int? DefaultLinkedIDToBookFor { get; set; }
        public bool BlockLinkedBookingsInd { get; set; }
        public int ForceBookingPaymentInd { get; set; }
    }

    public class MemberDetailsWithPicture
    {
        public MemberDetails Details { get; set; }
        /// <summary>
        /// The picture arrives as a string, not bytes; any encoding is up to the code that fills
        /// it.
        /// </summary>
        public string PictureData { get; set; }
    }

    public class MemberBalances
    {
        public int LoyaltyPoints { get; set; }
    }

    public class CorporateMemberDetails
    {
        public int ID { get; set; }
        public string WorkCompany { get; set; }
        public int CorporatePrimaryContactInd { get; set; }
        public int CorporateID { get; set; }
    }

    public class StatusGroupInfo
    {
        public int ID { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
    }

    public class MemberSecurityDetails
    {
        public int MemberId { get; set; }
        public string Pin { get; set; }
        public string Password { get; set; }
        public string SecurePassword { get; set; }
        public string SecureSalt { get; set; }
    }

    public class CredentialsUpdated
    {
        /// <summary>
        /// Both are long, so counts beyond the int range fit.
        /// </summary>
        public long TotalRecords { get; set; }
        public long RecordsUpdated { get; set; }
    }
}
