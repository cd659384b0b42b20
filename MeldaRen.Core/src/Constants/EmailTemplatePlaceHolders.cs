/*
 * Bracketed tokens for email templates, each value being the constant's own name in square
 * brackets, alongside OnlineBookingURL and Token inherited from CommonPlaceHolders. Because
 * constants can be read through a derived type's name, EmailTemplatePlaceHolders.Token resolves to
 * the inherited value. The brackets also keep tokens apart: since each starts with "[" and ends
 * with "]" with no brackets inside, no token can appear within a different one, so [Name] is never
 * found inside [FirstName] and [Total] never inside [TotalAmount].
 */
namespace MeldaRen.Core.Constants
{
    public class EmailTemplatePlaceHolders : CommonPlaceHolders
    {
        /// <summary>
        /// Being const, these values are compiled into any assembly that uses them, so changing a
        /// token's text needs those callers rebuilt as well as templates updated.
        /// </summary>
        public const string MemberID = "[MemberID]";

        public const string FirstName = "[FirstName]";

        public const string LastName = "[LastName]";

        /// <summary>
        /// Company identity and contact tokens, separate from the site-level contact tokens further
        /// down.
        /// </summary>
        public const string CompanyName = "[CompanyName]";

        public const string CompanyAddress = "[CompanyAddress]";

        public const string CompanyEmailAddress = "[CompanyEmailAddress]";

        /// <summary>
        /// URL tokens; PINNumberURL and ChangePinURL are distinct tokens from the plain PIN token
        /// below.
        /// </summary>
        public const string PINNumberURL = "[PINNumberURL]";

        public const string DuplicateMemberURL = "[DuplicateMemberURL]";

        public const string ChangePinURL = "[ChangePinURL]";

        public const string CentreName = "[CentreName]";

        public const string SiteName = "[SiteName]";

        public const string Signature = "[Signature]";

        public const string CompanyPhone = "[CompanyPhone]";

        public const string MembershipType = "[MembershipType]";

        /// <summary>
        /// Payment and card tokens grouped for payment confirmation text.
        /// </summary>
        public const string PaymentReference = "[PaymentReference]";

        public const string TransactionID = "[TransactionID]";

        public const string CardNumber = "[CardNumber]";

        public const string CardHolderName = "[CardHolderName]";

        public const string AuthorizationCode = "[AuthorizationCode]";

        public const string EmailAddress = "[EmailAddress]";

        public const string MerchantNumber = "[MerchantNumber]";

        public const string Item = "[Item]";

        public const string TotalAmount = "[TotalAmount]";

        /// <summary>
        /// Personal detail tokens; Name and Email are separate from FirstName, LastName and
        /// EmailAddress above.
        /// </summary>
        public const string Name = "[Name]";

        public const string DOB = "[DOB]";

        public const string Email = "[Email]";

        public const string HomePhone = "[HomePhone]";

        public const string MobilePhone = "[MobilePhone]";
        
        public const string Address = "[Address]";

        /// <summary>
        /// Address and AddressHtml are two different tokens, and the brackets mean replacing
        /// [Address] leaves [AddressHtml] untouched.
        /// </summary>
        public const string AddressHtml = "[AddressHtml]";

        public const string OneOffCardFee = "[OneOffCardFee]";

        public const string DetailedOneOffFees = "[DetailedOneOffFees]";

        public const string HtmlPaymentText = "[HtmlPaymentText]";

        public const string InitialFee = "[InitialFee]";

        /// <summary>
        /// DetailedInitialFee sits beside InitialFee without clashing, since "[InitialFee]" does
        /// not occur inside "[DetailedInitialFee]".
        /// </summary>
        public const string DetailedInitialFee = "[DetailedInitialFee]";

        public const string Total = "[Total]";

        public const string StartupFee = "[StartupFee]";

        public const string Today = "[Today]";

        /// <summary>
        /// Bank and direct debit tokens, from originator number through sort code.
        /// </summary>
        public const string OriginatorNumber = "[OriginatorNumber]";

        public const string AccountHolderName = "[AccountHolderName]";

        public const string BankName = "[BankName]";

        public const string AccountNumber = "[AccountNumber]";

        public const string SortCode = "[SortCode]";
        
        public const string DurationRelativeText = "[DurationRelativeText]";
        
        public const string ReferenceNumber = "[ReferenceNumber]";
        
        public const string FirstSubsequentPaymentDate = "[FirstSubsequentPaymentDate]";
        
        public const string DurationRelativeLabel = "[DurationRelativeLabel]";
        
        public const string Duration = "[Duration]";

        public const string DurationFee = "[DurationFee]";
        
        public const string MembershipDetailsText = "[MembershipDetailsText]";
        
        public const string DirectDebitDetailsText = "[DirectDebitDetailsText]";

        public const string StartDate = "[StartDate]";

        public const string RegistrationDate = "[RegistrationDate]";

        public const string PIN = "[PIN]";

        /// <summary>
        /// ValidationType and ValidationTypeValue are separate tokens, as are the identification
        /// pair at the end.
        /// </summary>
        public const string ValidationType = "[ValidationType]";

        public const string ValidationTypeValue = "[ValidationTypeValue]";

        public const string BookingURL = "[BookingURL]";

        public const string Frequency = "[Frequency]";

        public const string DirectDebitAmount = "[DirectDebitAmount]";

        public const string DirectDebitWorkDays = "[DirectDebitWorkDays]";

        public const string DirectDebitImgSrc = "[DirectDebitImgSrc]";

        /// <summary>
        /// Site-level phone and email, as opposed to the company-level ones above.
        /// </summary>
        public const string SitePhoneNumber = "[SitePhoneNumber]";

        public const string SiteEmailAddress = "[SiteEmailAddress]";

        public const string Time = "[Time]";

        public const string MembershipFeeLabel = "[MembershipFeeLabel]";

        public const string AmountToBeDebitedLabel = "[AmountToBeDebitedLabel]";

        public const string CardId = "[CardId]";

        public const string PrimaryMemberName = "[PrimaryMemberName]";
        
        public const string LinkedMemberDetails = "[LinkedMemberDetails]";

        public const string DdAdvanceNoticeText = "[DdAdvanceNoticeText]";

        public const string IdentificationType = "[IdentificationType]";

        public const string IdentificationTypeValue = "[IdentificationTypeValue]";
    }
}
