namespace ClientMugshot.BL.MWS.Member {
    using System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckMemberID", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class CheckMemberIDRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberID;
        
        public CheckMemberIDRequest() {
        }
        
        public CheckMemberIDRequest(AuthHeader AuthHeader, int memberID) {
            this.AuthHeader = AuthHeader;
            this.memberID = memberID;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckMemberIDResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class CheckMemberIDResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int CheckMemberIDResult;
        
        public CheckMemberIDResponse() {
        }
        
        public CheckMemberIDResponse(int CheckMemberIDResult) {
            this.CheckMemberIDResult = CheckMemberIDResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckMemberLogin", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class CheckMemberLoginRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public LoginIdentificationType loginIDType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public string idValue;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=2)]
        public LoginValidationType loginValidationType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=3)]
        public string validationValue;
        
        public CheckMemberLoginRequest() {
        }
        
        public CheckMemberLoginRequest(AuthHeader AuthHeader, LoginIdentificationType loginIDType, string idValue, LoginValidationType loginValidationType, string validationValue) {
            this.AuthHeader = AuthHeader;
            this.loginIDType = loginIDType;
            this.idValue = idValue;
            this.loginValidationType = loginValidationType;
            this.validationValue = validationValue;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckMemberLoginResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class CheckMemberLoginResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int CheckMemberLoginResult;
        
        public CheckMemberLoginResponse() {
        }
        
        public CheckMemberLoginResponse(int CheckMemberLoginResult) {
            this.CheckMemberLoginResult = CheckMemberLoginResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberSubscriptions", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberSubscriptionsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberId;
        
        public GetMemberSubscriptionsRequest() {
        }
        
        public GetMemberSubscriptionsRequest(AuthHeader AuthHeader, int memberId) {
            this.AuthHeader = AuthHeader;
            this.memberId = memberId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberSubscriptionsResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberSubscriptionsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Subscription[] GetMemberSubscriptionsResult;
        
        public GetMemberSubscriptionsResponse() {
        }
        
        public GetMemberSubscriptionsResponse(Subscription[] GetMemberSubscriptionsResult) {
            this.GetMemberSubscriptionsResult = GetMemberSubscriptionsResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberBookings", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberBookingsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public bool futureOnly;
        
        public GetMemberBookingsRequest() {
        }
        
        public GetMemberBookingsRequest(AuthHeader AuthHeader, int memberId, bool futureOnly) {
            this.AuthHeader = AuthHeader;
            this.memberId = memberId;
            this.futureOnly = futureOnly;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberBookingsResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberBookingsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Booking[] GetMemberBookingsResult;
        
        public GetMemberBookingsResponse() {
        }
        
        public GetMemberBookingsResponse(Booking[] GetMemberBookingsResult) {
            this.GetMemberBookingsResult = GetMemberBookingsResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberBookingsWithProducts", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberBookingsWithProductsRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public System.DateTime earliestStart;
        
        public GetMemberBookingsWithProductsRequest() {
        }
        
        public GetMemberBookingsWithProductsRequest(AuthHeader AuthHeader, int memberId, System.DateTime earliestStart) {
            this.AuthHeader = AuthHeader;
            this.memberId = memberId;
            this.earliestStart = earliestStart;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberBookingsWithProductsResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberBookingsWithProductsResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public BookingProduct[] GetMemberBookingsWithProductsResult;
        
        public GetMemberBookingsWithProductsResponse() {
        }
        
        public GetMemberBookingsWithProductsResponse(BookingProduct[] GetMemberBookingsWithProductsResult) {
            this.GetMemberBookingsWithProductsResult = GetMemberBookingsWithProductsResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberRelationList", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberRelationListRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string memberId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public string sort;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=2)]
        public int rowIndex;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=3)]
        public int maxPageCount;
        
        public GetMemberRelationListRequest() {
        }
        
        public GetMemberRelationListRequest(AuthHeader AuthHeader, string memberId, string sort, int rowIndex, int maxPageCount) {
            this.AuthHeader = AuthHeader;
            this.memberId = memberId;
            this.sort = sort;
            this.rowIndex = rowIndex;
            this.maxPageCount = maxPageCount;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberRelationListResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberRelationListResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member[] GetMemberRelationListResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public int totalCount;
        
        public GetMemberRelationListResponse() {
        }
        
        public GetMemberRelationListResponse(Member[] GetMemberRelationListResult, int totalCount) {
            this.GetMemberRelationListResult = GetMemberRelationListResult;
            this.totalCount = totalCount;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberSearch", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberSearchRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string firstName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public string lastName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=2)]
        public string emailAddress;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=3)]
        public string homeTelephone;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=4)]
        public string mobileTelephone;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=5)]
        public string workTelephone;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=6)]
        public string postcode;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=7)]
        public int memberId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=8)]
        public System.DateTime birthDate;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=9)]
        public string sort;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=10)]
        public int rowIndex;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=11)]
        public int maxPageCount;
        
        public GetMemberSearchRequest() {
        }
        
        public GetMemberSearchRequest(AuthHeader AuthHeader, string firstName, string lastName, string emailAddress, string homeTelephone, string mobileTelephone, string workTelephone, 
                string postcode, int memberId, System.DateTime birthDate, string sort, int rowIndex, int maxPageCount) {
            this.AuthHeader = AuthHeader;
            this.firstName = firstName;
            this.lastName = lastName;
            this.emailAddress = emailAddress;
            this.homeTelephone = homeTelephone;
            this.mobileTelephone = mobileTelephone;
            this.workTelephone = workTelephone;
            this.postcode = postcode;
            this.memberId = memberId;
            this.birthDate = birthDate;
            this.sort = sort;
            this.rowIndex = rowIndex;
            this.maxPageCount = maxPageCount;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberSearchResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberSearchResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member[] GetMemberSearchResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public int totalCount;
        
        public GetMemberSearchResponse() {
        }
        
        public GetMemberSearchResponse(Member[] GetMemberSearchResult, int totalCount) {
            this.GetMemberSearchResult = GetMemberSearchResult;
            this.totalCount = totalCount;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckMemberEmail", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class CheckMemberEmailRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string email;
        
        public CheckMemberEmailRequest() {
        }
        
        public CheckMemberEmailRequest(AuthHeader AuthHeader, string email) {
            this.AuthHeader = AuthHeader;
            this.email = email;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CheckMemberEmailResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class CheckMemberEmailResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int[] CheckMemberEmailResult;
        
        public CheckMemberEmailResponse() {
        }
        
        public CheckMemberEmailResponse(int[] CheckMemberEmailResult) {
            this.CheckMemberEmailResult = CheckMemberEmailResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AmendLoyalty", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class AmendLoyaltyRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public int loyaltyAmountChange;
        
        public AmendLoyaltyRequest() {
        }
        
        public AmendLoyaltyRequest(AuthHeader AuthHeader, int memberID, int loyaltyAmountChange) {
            this.AuthHeader = AuthHeader;
            this.memberID = memberID;
            this.loyaltyAmountChange = loyaltyAmountChange;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AmendLoyaltyResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class AmendLoyaltyResponse {
        
        public AmendLoyaltyResponse() {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RetrieveLoyalty", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class RetrieveLoyaltyRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberID;
        
        public RetrieveLoyaltyRequest() {
        }
        
        public RetrieveLoyaltyRequest(AuthHeader AuthHeader, int memberID) {
            this.AuthHeader = AuthHeader;
            this.memberID = memberID;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="RetrieveLoyaltyResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class RetrieveLoyaltyResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int RetrieveLoyaltyResult;
        
        public RetrieveLoyaltyResponse() {
        }
        
        public RetrieveLoyaltyResponse(int RetrieveLoyaltyResult) {
            this.RetrieveLoyaltyResult = RetrieveLoyaltyResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAttendanceHistory", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetAttendanceHistoryRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public System.DateTime startDateTime;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=2)]
        public System.DateTime endDateTime;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=3)]
        public string siteID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=4)]
        public int rowCount;
        
        public GetAttendanceHistoryRequest() {
        }
        
        public GetAttendanceHistoryRequest(AuthHeader AuthHeader, int memberID, System.DateTime startDateTime, System.DateTime endDateTime, string siteID, int rowCount) {
            this.AuthHeader = AuthHeader;
            this.memberID = memberID;
            this.startDateTime = startDateTime;
            this.endDateTime = endDateTime;
            this.siteID = siteID;
            this.rowCount = rowCount;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetAttendanceHistoryResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetAttendanceHistoryResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Attendance[] GetAttendanceHistoryResult;
        
        public GetAttendanceHistoryResponse() {
        }
        
        public GetAttendanceHistoryResponse(Attendance[] GetAttendanceHistoryResult) {
            this.GetAttendanceHistoryResult = GetAttendanceHistoryResult;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnHotlistCard", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class UnHotlistCardRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string cardID;
        
        public UnHotlistCardRequest() {
        }
        
        public UnHotlistCardRequest(AuthHeader AuthHeader, string cardID) {
            this.AuthHeader = AuthHeader;
            this.cardID = cardID;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="UnHotlistCardResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class UnHotlistCardResponse {
        
        public UnHotlistCardResponse() {
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberChanges", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberChangesRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string systemName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public int lastRunId;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=2)]
        public int runId;
        
        public GetMemberChangesRequest() {
        }
        
        public GetMemberChangesRequest(AuthHeader AuthHeader, string systemName, int lastRunId, int runId) {
            this.AuthHeader = AuthHeader;
            this.systemName = systemName;
            this.lastRunId = lastRunId;
            this.runId = runId;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberChangesResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public partial class GetMemberChangesResponse {
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member[] GetMemberChangesResult;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public int runId;
        
        public GetMemberChangesResponse() {
        }
        
        public GetMemberChangesResponse(Member[] GetMemberChangesResult, int runId) {
            this.GetMemberChangesResult = GetMemberChangesResult;
            this.runId = runId;
        }
    }
}
