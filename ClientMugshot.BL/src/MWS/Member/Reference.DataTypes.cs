/*
 * Declares the bodies, header and reply messages exchanged with the member web service. Most
 * classes go through the XML serializer, with element positions fixed by Order attributes and
 * derived types made known through XmlInclude. AuthHeader also carries data contract attributes
 * for the header path. The reply classes are message contracts whose single body member, where
 * there is one, holds the operation's result inside a wrapper element. Two abstract base classes
 * carry a PropertyChanged event for their subclasses.
 */
namespace ClientMugshot.BL.MWS.Member {
    using System;
    using System.ComponentModel;
    using System.Runtime.Serialization;
    using System.ServiceModel;
    using System.Xml.Serialization;

    // The data types and reply messages of the member web service that the other slices of this reference
    // name; their shapes follow the service's own types in MeldaRen.Core.

    /// <summary>
    /// The SOAP header that signs every call to the member web service. Mono writes message headers
    /// with the data contract serializer, hence the data contract beside the XML type.
    /// </summary>
    [DataContract(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class AuthHeader {
        /// <summary>
        /// Order 0 to 2 fix Username, Password, AppName as the element sequence in both
        /// serializers; any change must be made to the DataMember and XmlElement orders together.
        /// </summary>
        [DataMember(Order=0)]
        [XmlElement(Order=0)]
        public string Username { get; set; }

        [DataMember(Order=1)]
        [XmlElement(Order=1)]
        public string Password { get; set; }

        [DataMember(Order=2)]
        [XmlElement(Order=2)]
        public string AppName { get; set; }
    }

    /// <summary>
    /// XmlInclude tells the XML serializer about ScreenProfile and userField, so either can appear
    /// where a BaseBusinessObject is declared; another subclass would need its own XmlInclude here.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(ScreenProfile))]
    [XmlInclude(typeof(userField))]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public abstract class BaseBusinessObject : INotifyPropertyChanged {
        /// <summary>
        /// The state is kept in a field so the setter can store it and then raise the change event.
        /// </summary>
        private DataState dataStateField;

        /// <summary>
        /// DataState is the one element all subclasses share, at Order 0 of the base type; the XML
        /// serializer writes base members before derived ones.
        /// </summary>
        [XmlElement(Order=0)]
        public DataState DataState {
            get { return this.dataStateField; }
            // Every assignment raises PropertyChanged, even one that leaves the value unchanged.
            set {
                this.dataStateField = value;
                this.RaisePropertyChanged("DataState");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local before the null check, so a subscriber removed on
        /// another thread between check and call cannot cause a NullReferenceException.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Only HomeContactDetails and WorkContactDetails are announced as subclasses, and the class
    /// itself has no members beyond the change event.
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(HomeContactDetails))]
    [XmlInclude(typeof(WorkContactDetails))]
    [XmlType(Namespace="http://www.telsaren.com/memberwebservice/")]
    public abstract class ContactDetails : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same copy-then-invoke pattern as in BaseBusinessObject.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A user field with its options and default value.
    /// </summary>
    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class UserField {
        /// <summary>
        /// UserField carries no Order attributes, so its elements follow the serializer's member
        /// order instead of fixed positions.
        /// </summary>
        public short ID { get; set; }
        public string Description { get; set; }
        public byte TypeInd { get; set; }
        public string[] Options { get; set; }
        public string DefaultValue { get; set; }
        public byte DefaultTypeInd { get; set; }
    }

    /// <summary>
    /// The user field behind a screen profile entry.
    /// </summary>
    [Serializable]
    [XmlType(TypeName="userField", Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class userField : BaseBusinessObject {
        /// <summary>
        /// The XML type name is pinned to userField, keeping it distinct from UserField above in
        /// the same namespace, and each element below has a fixed Order.
        /// </summary>
        [XmlElement(Order=0)]
        public string Description { get; set; }

        [XmlElement(Order=1)]
        public string DescriptionSecondLanguage { get; set; }

        [XmlElement(Order=2)]
        public int UserFieldId { get; set; }

        [XmlElement(Order=3)]
        public string DefaultValue { get; set; }

        [XmlElement(Order=4)]
        public int SortOrder { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class Member {
        /// <summary>
        /// Order 0 to 21 fix the element sequence; the XML serializer refuses a type where some
        /// members have Order and others lack it, so a new property needs Order 22.
        /// </summary>
        [XmlElement(Order=0)]
        public int Id { get; set; }

        [XmlElement(Order=1)]
        public string CardID { get; set; }

        [XmlElement(Order=2)]
        public string Salutation { get; set; }

        [XmlElement(Order=3)]
        public string TitleID { get; set; }

        [XmlElement(Order=4)]
        public string FirstNames { get; set; }

        [XmlElement(Order=5)]
        public string LastName { get; set; }

        [XmlElement(Order=6)]
        public string GenderID { get; set; }

        /// <summary>
        /// BirthDate is not nullable, so a member with no date set is written with
        /// DateTime.MinValue.
        /// </summary>
        [XmlElement(Order=7)]
        public DateTime BirthDate { get; set; }

        [XmlElement(Order=8)]
        public string LoginID { get; set; }

        [XmlElement(Order=9)]
        public int LoyaltyPoints { get; set; }

        [XmlElement(Order=10)]
        public string PriceLevelID { get; set; }

        [XmlElement(Order=11)]
        public string SiteID { get; set; }

        [XmlElement(Order=12)]
        public string PreferredSiteID { get; set; }

        [XmlElement(Order=13)]
        public string StatusID { get; set; }

        [XmlElement(Order=14)]
        public bool HotlistCard { get; set; }

        [XmlElement(Order=15)]
        public bool IsDeleted { get; set; }

        [XmlElement(Order=16)]
        public LengthExceptionType ExceptionMode { get; set; }

        [XmlElement(Order=17)]
        public string SystemName { get; set; }

        /// <summary>
        /// The contact and corporate details are written as nested elements; a null one is left
        /// out.
        /// </summary>
        [XmlElement(Order=18)]
        public HomeContactDetails HomeContactDetails { get; set; }

        [XmlElement(Order=19)]
        public WorkContactDetails WorkContactDetails { get; set; }

        [XmlElement(Order=20)]
        public CorporateDetails CorporateDetails { get; set; }

        [XmlElement(Order=21)]
        public ConnectAndKiosk ConnectAndKiosk { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class MemberFilter {
        /// <summary>
        /// MemberFilter's members have no Order, so none can be given one alone; DOB is a plain
        /// DateTime and is always written.
        /// </summary>
        public string LoginID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public DateTime DOB { get; set; }
        public string HomePostalCode { get; set; }
        public string WorkPostalCode { get; set; }
        public string HomeEmail { get; set; }
        public string WorkEmail { get; set; }
        public string Salutation { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class Subscription {
        /// <summary>
        /// Money amounts are decimal, so they round-trip without binary rounding.
        /// </summary>
        public string SubscriptionReference { get; set; }
        public string Description { get; set; }
        public string PaymentMethod { get; set; }
        public int RemainingUsages { get; set; }
        public decimal TotalAmountOwing { get; set; }
        public decimal AmountPaid { get; set; }
        public decimal AmountOwingToDate { get; set; }
    }

    [Serializable]
    [XmlInclude(typeof(BookingProduct))]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class Booking {
        /// <summary>
        /// The XmlInclude on Booking lets a BookingProduct element stand where a Booking is
        /// declared; BookingProduct adds no members, so only its type name differs.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public string ActivityId { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDescription { get; set; }
        /// <summary>
        /// IsNullable=true writes a null count as an element marked xsi:nil rather than leaving it
        /// out.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public int? MaximumBookees { get; set; }
        [XmlElement(IsNullable=true)]
        public int? NumberOfBookees { get; set; }
        [XmlElement(IsNullable=true)]
        public int? WaitingListSize { get; set; }
        public string BookeeName { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class BookingProduct : Booking {
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class Attendance {
        public DateTime ADateTime { get; set; }
        public string EntryPointID { get; set; }
        public int MemberID { get; set; }
        public string SiteID { get; set; }
        public string SwipeID { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class SuccessFailureWithMessage {
        /// <summary>
        /// This success-and-message pair is nested in the results of MemberChanges,
        /// CorrespondenceResult, CorrespondenceAddResult and AccountDetailsResult.
        /// </summary>
        public SuccessFailure SuccessFailure { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class MemberChangeInfo {
        public string SystemName { get; set; }
        public int LastRunId { get; set; }
        public int PageSize { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class MemberChanges {
        /// <summary>
        /// Members and MemberIdsInError are arrays, each written as a wrapper element holding one
        /// element per item; a null array is left out.
        /// </summary>
        public Member[] Members { get; set; }
        public int[] MemberIdsInError { get; set; }
        public int RowsReturned { get; set; }
        /// <summary>
        /// The lowercase names become the element names on the wire, so renaming them to C# casing
        /// would change the XML the reply is read from.
        /// </summary>
        public int totalPendingRows { get; set; }
        public int runId { get; set; }
        public bool furtherRowsPending { get; set; }
        public SuccessFailureWithMessage Result { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class CorrespondenceDetail {
        public int ID { get; set; }
        public int MemberID { get; set; }
        public CorrespondenceType CorrespondenceType { get; set; }
        /// <summary>
        /// CategoryIds is written as a wrapper element with one string element per ID.
        /// </summary>
        public string[] CategoryIds { get; set; }
        public string Subject { get; set; }
        public string Details { get; set; }
        public string Conclusion { get; set; }
        public string FileName { get; set; }
        public int Priority { get; set; }
        public string HandlerUserID { get; set; }
        public string HandlerUserName { get; set; }
        public string RaisedByUserID { get; set; }
        public string RaisedByUserName { get; set; }
        public string LastActionUserId { get; set; }
        public string LastActionUserName { get; set; }
        /// <summary>
        /// These dates are not nullable, so an unset one is written as DateTime.MinValue.
        /// </summary>
        public DateTime RaisedDate { get; set; }
        public DateTime ActivateDate { get; set; }
        public DateTime LastActionDate { get; set; }
        public DateTime NextActionDate { get; set; }
        public DateTime ReminderDate { get; set; }
        public DateTime TerminateDate { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class CorrespondenceRequest {
        /// <summary>
        /// Several members and correspondence types can be asked for at once in these arrays.
        /// </summary>
        public int[] MemberIDs { get; set; }
        public CorrespondenceType[] CorrespondenceTypes { get; set; }
        public DateFieldToSearch FieldToSearch { get; set; }
        /// <summary>
        /// Null start or end dates go out as nil elements, unlike the non-nullable dates in
        /// CorrespondenceDetail.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public DateTime? StartDate { get; set; }
        [XmlElement(IsNullable=true)]
        public DateTime? EndDate { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class CorrespondenceResult {
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }
        /// <summary>
        /// The lowercase name is the element name the reply carries.
        /// </summary>
        public CorrespondenceDetail[] searchResult { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class AddCorrespondenceRequest {
        public CorrespondenceDetail CorrespondenceDetail { get; set; }
        public string SiteId { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class CorrespondenceAddResult {
        /// <summary>
        /// A null CorrespondenceId is written as an explicit nil element.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public int? CorrespondenceId { get; set; }
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class AccountDetails {
        public int MemberId { get; set; }
        public string AccountName { get; set; }
        public string AccountNumber { get; set; }
        public int EftSystemId { get; set; }
        public string SortCode { get; set; }
        public string Reference { get; set; }
        public string CardNumber { get; set; }
        [XmlElement(IsNullable=true)]
        public DateTime? ExpiryDate { get; set; }
        [XmlElement(IsNullable=true)]
        public DateTime? StartDate { get; set; }
        [XmlElement(IsNullable=true)]
        public int? IssueNumber { get; set; }
        [XmlElement(IsNullable=true)]
        public bool? NewInstruction { get; set; }
        /// <summary>
        /// A nullable enum with IsNullable=true is written as a nil element when no action is set.
        /// </summary>
        [XmlElement(IsNullable=true)]
        public AuddisActions? AuddisAction { get; set; }
        public string BankCode { get; set; }
        public string SiteId { get; set; }
        public string BIC { get; set; }
        public string IBAN { get; set; }
        [XmlElement(IsNullable=true)]
        public DateTime? SignatureDate { get; set; }
    }

    [Serializable]
    [XmlType(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class AccountDetailsResult {
        public string Reference { get; set; }
        public SuccessFailureWithMessage SuccessFailureWithMessage { get; set; }
    }

    /// <summary>
    /// With IsWrapped=true the body is one CreateValidMemberResponse element in the service
    /// namespace, and the result is read from the member at Order 0 inside it. EditorBrowsable
    /// Advanced hides these classes from default code completion.
    /// </summary>
    [MessageContract(WrapperName="CreateValidMemberResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class CreateValidMemberResponse {
        /// <summary>
        /// A public field rather than a property carries the result; message contracts accept
        /// either.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int CreateValidMemberResult;
    }

    /// <summary>
    /// With no body member, the reply is read as an empty wrapper element.
    /// </summary>
    [MessageContract(WrapperName="EditMemberResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class EditMemberResponse {
    }

    [MessageContract(WrapperName="CreateOrUpdateMemberResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class CreateOrUpdateMemberResponse {
        [MessageBodyMember(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int CreateOrUpdateMemberResult;
    }

    [MessageContract(WrapperName="RetrieveMemberResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class RetrieveMemberResponse {
        /// <summary>
        /// The whole Member comes back as the single body member.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member RetrieveMemberResult;
    }

    [MessageContract(WrapperName="CheckMemberResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public class CheckMemberResponse {
        /// <summary>
        /// The result is a plain int read from the wrapper's only body member.
        /// </summary>
        [MessageBodyMember(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int CheckMemberResult;
    }
}
