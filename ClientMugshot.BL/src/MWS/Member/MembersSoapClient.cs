namespace ClientMugshot.BL.MWS.Member {
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using System;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class MembersSoapClient : System.ServiceModel.ClientBase<MembersSoap>, MembersSoap {
        
        public MembersSoapClient() {
        }
        
        public MembersSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public MembersSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MembersSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public MembersSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MemberSearchByUserFieldResponse MembersSoap.MemberSearchByUserField(MemberSearchByUserFieldRequest request) {
            return base.Channel.MemberSearchByUserField(request);
        }
        
        public int MemberSearchByUserField(AuthHeader AuthHeader, string userFieldName, string userFieldValue) {
            MemberSearchByUserFieldRequest inValue = new MemberSearchByUserFieldRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.userFieldName = userFieldName;
            inValue.userFieldValue = userFieldValue;
            MemberSearchByUserFieldResponse retVal = ((MembersSoap)(this)).MemberSearchByUserField(inValue);
            return retVal.MemberSearchByUserFieldResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        MemberSearchByCardIDResponse MembersSoap.MemberSearchByCardID(MemberSearchByCardIDRequest request) {
            return base.Channel.MemberSearchByCardID(request);
        }
        
        public int MemberSearchByCardID(AuthHeader AuthHeader, string cardID) {
            MemberSearchByCardIDRequest inValue = new MemberSearchByCardIDRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.cardID = cardID;
            MemberSearchByCardIDResponse retVal = ((MembersSoap)(this)).MemberSearchByCardID(inValue);
            return retVal.MemberSearchByCardIDResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMemberPictureResponse MembersSoap.GetMemberPicture(GetMemberPictureRequest request) {
            return base.Channel.GetMemberPicture(request);
        }
        
        /// <remarks/>
        public string GetMemberPicture(AuthHeader AuthHeader, int memberId) {
            GetMemberPictureRequest inValue = new GetMemberPictureRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberId = memberId;
            GetMemberPictureResponse retVal = ((MembersSoap)(this)).GetMemberPicture(inValue);
            return retVal.GetMemberPictureResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddPictureResponse MembersSoap.AddPicture(AddPictureRequest request) {
            return base.Channel.AddPicture(request);
        }
        
        /// <remarks/>
        public void AddPicture(AuthHeader AuthHeader, int memberID, string base64EncodedImage) {
            AddPictureRequest inValue = new AddPictureRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberID = memberID;
            inValue.base64EncodedImage = base64EncodedImage;
            ((MembersSoap)(this)).AddPicture(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateValidMemberResponse MembersSoap.CreateValidMember(CreateValidMemberRequest request) {
            return base.Channel.CreateValidMember(request);
        }
        
        /// <remarks/>
        public int CreateValidMember(AuthHeader AuthHeader, Member newMember, bool isDuplicateAllowed) {
            CreateValidMemberRequest inValue = new CreateValidMemberRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.newMember = newMember;
            inValue.isDuplicateAllowed = isDuplicateAllowed;
            CreateValidMemberResponse retVal = ((MembersSoap)(this)).CreateValidMember(inValue);
            return retVal.CreateValidMemberResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateMemberResponse MembersSoap.CreateMember(CreateMemberRequest request) {
            return base.Channel.CreateMember(request);
        }
        
        /// <remarks/>
        public int CreateMember(AuthHeader AuthHeader, Member newMember) {
            CreateMemberRequest inValue = new CreateMemberRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.newMember = newMember;
            CreateMemberResponse retVal = ((MembersSoap)(this)).CreateMember(inValue);
            return retVal.CreateMemberResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        EditMemberResponse MembersSoap.EditMember(EditMemberRequest request) {
            return base.Channel.EditMember(request);
        }
        
        /// <remarks/>
        public void EditMember(AuthHeader AuthHeader, Member updatedMember) {
            EditMemberRequest inValue = new EditMemberRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.updatedMember = updatedMember;
            ((MembersSoap)(this)).EditMember(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CreateOrUpdateMemberResponse MembersSoap.CreateOrUpdateMember(CreateOrUpdateMemberRequest request) {
            return base.Channel.CreateOrUpdateMember(request);
        }
        
        /// <remarks/>
        public int CreateOrUpdateMember(AuthHeader AuthHeader, Member inputMember) {
            CreateOrUpdateMemberRequest inValue = new CreateOrUpdateMemberRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.inputMember = inputMember;
            CreateOrUpdateMemberResponse retVal = ((MembersSoap)(this)).CreateOrUpdateMember(inValue);
            return retVal.CreateOrUpdateMemberResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetTemplateMemberResponse MembersSoap.GetTemplateMember(GetTemplateMemberRequest request) {
            return base.Channel.GetTemplateMember(request);
        }
        
        /// <remarks/>
        public Member GetTemplateMember(AuthHeader AuthHeader) {
            GetTemplateMemberRequest inValue = new GetTemplateMemberRequest();
            inValue.AuthHeader = AuthHeader;
            GetTemplateMemberResponse retVal = ((MembersSoap)(this)).GetTemplateMember(inValue);
            return retVal.GetTemplateMemberResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetScreenProfileListResponse MembersSoap.GetScreenProfileList(GetScreenProfileListRequest request) {
            return base.Channel.GetScreenProfileList(request);
        }
        
        /// <remarks/>
        public ScreenProfile[] GetScreenProfileList(AuthHeader AuthHeader, string profileId) {
            GetScreenProfileListRequest inValue = new GetScreenProfileListRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.profileId = profileId;
            GetScreenProfileListResponse retVal = ((MembersSoap)(this)).GetScreenProfileList(inValue);
            return retVal.GetScreenProfileListResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RetrieveMemberResponse MembersSoap.RetrieveMember(RetrieveMemberRequest request) {
            return base.Channel.RetrieveMember(request);
        }
        
        /// <remarks/>
        public Member RetrieveMember(AuthHeader AuthHeader, int memberID) {
            RetrieveMemberRequest inValue = new RetrieveMemberRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberID = memberID;
            RetrieveMemberResponse retVal = ((MembersSoap)(this)).RetrieveMember(inValue);
            return retVal.RetrieveMemberResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckMemberResponse MembersSoap.CheckMember(CheckMemberRequest request) {
            return base.Channel.CheckMember(request);
        }
        
        /// <remarks/>
        public int CheckMember(AuthHeader AuthHeader, string firstname, string surname, System.DateTime birthDate) {
            CheckMemberRequest inValue = new CheckMemberRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.firstname = firstname;
            inValue.surname = surname;
            inValue.birthDate = birthDate;
            CheckMemberResponse retVal = ((MembersSoap)(this)).CheckMember(inValue);
            return retVal.CheckMemberResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        VerifyMemberResponse MembersSoap.VerifyMember(VerifyMemberRequest request) {
            return base.Channel.VerifyMember(request);
        }
        
        /// <remarks/>
        public int[] VerifyMember(AuthHeader AuthHeader, MemberFilter filters) {
            VerifyMemberRequest inValue = new VerifyMemberRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.filters = filters;
            VerifyMemberResponse retVal = ((MembersSoap)(this)).VerifyMember(inValue);
            return retVal.VerifyMemberResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckMemberIDResponse MembersSoap.CheckMemberID(CheckMemberIDRequest request) {
            return base.Channel.CheckMemberID(request);
        }
        
        /// <remarks/>
        public int CheckMemberID(AuthHeader AuthHeader, int memberID) {
            CheckMemberIDRequest inValue = new CheckMemberIDRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberID = memberID;
            CheckMemberIDResponse retVal = ((MembersSoap)(this)).CheckMemberID(inValue);
            return retVal.CheckMemberIDResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckMemberLoginResponse MembersSoap.CheckMemberLogin(CheckMemberLoginRequest request) {
            return base.Channel.CheckMemberLogin(request);
        }
        
        /// <remarks/>
        public int CheckMemberLogin(AuthHeader AuthHeader, LoginIdentificationType loginIDType, string idValue, LoginValidationType loginValidationType, string validationValue) {
            CheckMemberLoginRequest inValue = new CheckMemberLoginRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.loginIDType = loginIDType;
            inValue.idValue = idValue;
            inValue.loginValidationType = loginValidationType;
            inValue.validationValue = validationValue;
            CheckMemberLoginResponse retVal = ((MembersSoap)(this)).CheckMemberLogin(inValue);
            return retVal.CheckMemberLoginResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMemberSubscriptionsResponse MembersSoap.GetMemberSubscriptions(GetMemberSubscriptionsRequest request) {
            return base.Channel.GetMemberSubscriptions(request);
        }
        
        /// <remarks/>
        public Subscription[] GetMemberSubscriptions(AuthHeader AuthHeader, int memberId) {
            GetMemberSubscriptionsRequest inValue = new GetMemberSubscriptionsRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberId = memberId;
            GetMemberSubscriptionsResponse retVal = ((MembersSoap)(this)).GetMemberSubscriptions(inValue);
            return retVal.GetMemberSubscriptionsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMemberBookingsResponse MembersSoap.GetMemberBookings(GetMemberBookingsRequest request) {
            return base.Channel.GetMemberBookings(request);
        }
        
        /// <remarks/>
        public Booking[] GetMemberBookings(AuthHeader AuthHeader, int memberId, bool futureOnly) {
            GetMemberBookingsRequest inValue = new GetMemberBookingsRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberId = memberId;
            inValue.futureOnly = futureOnly;
            GetMemberBookingsResponse retVal = ((MembersSoap)(this)).GetMemberBookings(inValue);
            return retVal.GetMemberBookingsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMemberBookingsWithProductsResponse MembersSoap.GetMemberBookingsWithProducts(GetMemberBookingsWithProductsRequest request) {
            return base.Channel.GetMemberBookingsWithProducts(request);
        }
        
        /// <remarks/>
        public BookingProduct[] GetMemberBookingsWithProducts(AuthHeader AuthHeader, int memberId, System.DateTime earliestStart) {
            GetMemberBookingsWithProductsRequest inValue = new GetMemberBookingsWithProductsRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberId = memberId;
            inValue.earliestStart = earliestStart;
            GetMemberBookingsWithProductsResponse retVal = ((MembersSoap)(this)).GetMemberBookingsWithProducts(inValue);
            return retVal.GetMemberBookingsWithProductsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMemberRelationListResponse MembersSoap.GetMemberRelationList(GetMemberRelationListRequest request) {
            return base.Channel.GetMemberRelationList(request);
        }
        
        /// <remarks/>
        public Member[] GetMemberRelationList(AuthHeader AuthHeader, string memberId, string sort, int rowIndex, int maxPageCount, out int totalCount) {
            GetMemberRelationListRequest inValue = new GetMemberRelationListRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberId = memberId;
            inValue.sort = sort;
            inValue.rowIndex = rowIndex;
            inValue.maxPageCount = maxPageCount;
            GetMemberRelationListResponse retVal = ((MembersSoap)(this)).GetMemberRelationList(inValue);
            totalCount = retVal.totalCount;
            return retVal.GetMemberRelationListResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMemberSearchResponse MembersSoap.GetMemberSearch(GetMemberSearchRequest request) {
            return base.Channel.GetMemberSearch(request);
        }
        
        /// <remarks/>
        public Member[] GetMemberSearch(AuthHeader AuthHeader, string firstName, string lastName, string emailAddress, string homeTelephone, string mobileTelephone, string workTelephone, string postcode, int memberId, System.DateTime birthDate, string sort, int rowIndex, int maxPageCount, out int totalCount) {
            GetMemberSearchRequest inValue = new GetMemberSearchRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.firstName = firstName;
            inValue.lastName = lastName;
            inValue.emailAddress = emailAddress;
            inValue.homeTelephone = homeTelephone;
            inValue.mobileTelephone = mobileTelephone;
            inValue.workTelephone = workTelephone;
            inValue.postcode = postcode;
            inValue.memberId = memberId;
            inValue.birthDate = birthDate;
            inValue.sort = sort;
            inValue.rowIndex = rowIndex;
            inValue.maxPageCount = maxPageCount;
            GetMemberSearchResponse retVal = ((MembersSoap)(this)).GetMemberSearch(inValue);
            totalCount = retVal.totalCount;
            return retVal.GetMemberSearchResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CheckMemberEmailResponse MembersSoap.CheckMemberEmail(CheckMemberEmailRequest request) {
            return base.Channel.CheckMemberEmail(request);
        }
        
        /// <remarks/>
        public int[] CheckMemberEmail(AuthHeader AuthHeader, string email) {
            CheckMemberEmailRequest inValue = new CheckMemberEmailRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.email = email;
            CheckMemberEmailResponse retVal = ((MembersSoap)(this)).CheckMemberEmail(inValue);
            return retVal.CheckMemberEmailResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AmendLoyaltyResponse MembersSoap.AmendLoyalty(AmendLoyaltyRequest request) {
            return base.Channel.AmendLoyalty(request);
        }
        
        /// <remarks/>
        public void AmendLoyalty(AuthHeader AuthHeader, int memberID, int loyaltyAmountChange) {
            AmendLoyaltyRequest inValue = new AmendLoyaltyRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberID = memberID;
            inValue.loyaltyAmountChange = loyaltyAmountChange;
            ((MembersSoap)(this)).AmendLoyalty(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        RetrieveLoyaltyResponse MembersSoap.RetrieveLoyalty(RetrieveLoyaltyRequest request) {
            return base.Channel.RetrieveLoyalty(request);
        }
        
        /// <remarks/>
        public int RetrieveLoyalty(AuthHeader AuthHeader, int memberID) {
            RetrieveLoyaltyRequest inValue = new RetrieveLoyaltyRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberID = memberID;
            RetrieveLoyaltyResponse retVal = ((MembersSoap)(this)).RetrieveLoyalty(inValue);
            return retVal.RetrieveLoyaltyResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetAttendanceHistoryResponse MembersSoap.GetAttendanceHistory(GetAttendanceHistoryRequest request) {
            return base.Channel.GetAttendanceHistory(request);
        }
        
        /// <remarks/>
        public Attendance[] GetAttendanceHistory(AuthHeader AuthHeader, int memberID, System.DateTime startDateTime, System.DateTime endDateTime, string siteID, int rowCount) {
            GetAttendanceHistoryRequest inValue = new GetAttendanceHistoryRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberID = memberID;
            inValue.startDateTime = startDateTime;
            inValue.endDateTime = endDateTime;
            inValue.siteID = siteID;
            inValue.rowCount = rowCount;
            GetAttendanceHistoryResponse retVal = ((MembersSoap)(this)).GetAttendanceHistory(inValue);
            return retVal.GetAttendanceHistoryResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        UnHotlistCardResponse MembersSoap.UnHotlistCard(UnHotlistCardRequest request) {
            return base.Channel.UnHotlistCard(request);
        }
        
        /// <remarks/>
        public void UnHotlistCard(AuthHeader AuthHeader, string cardID) {
            UnHotlistCardRequest inValue = new UnHotlistCardRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.cardID = cardID;
            ((MembersSoap)(this)).UnHotlistCard(inValue);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMemberChangesResponse MembersSoap.GetMemberChanges(GetMemberChangesRequest request) {
            return base.Channel.GetMemberChanges(request);
        }
        
        /// <remarks/>
        public Member[] GetMemberChanges(AuthHeader AuthHeader, string systemName, int lastRunId, ref int runId) {
            GetMemberChangesRequest inValue = new GetMemberChangesRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.systemName = systemName;
            inValue.lastRunId = lastRunId;
            inValue.runId = runId;
            GetMemberChangesResponse retVal = ((MembersSoap)(this)).GetMemberChanges(inValue);
            runId = retVal.runId;
            return retVal.GetMemberChangesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetMemberChangesPagedResponse MembersSoap.GetMemberChangesPaged(GetMemberChangesPagedRequest request) {
            return base.Channel.GetMemberChangesPaged(request);
        }
        
        /// <remarks/>
        public MemberChanges GetMemberChangesPaged(AuthHeader AuthHeader, MemberChangeInfo memberChangeInfo) {
            GetMemberChangesPagedRequest inValue = new GetMemberChangesPagedRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.memberChangeInfo = memberChangeInfo;
            GetMemberChangesPagedResponse retVal = ((MembersSoap)(this)).GetMemberChangesPaged(inValue);
            return retVal.GetMemberChangesPagedResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CommitMemberChangesResponse MembersSoap.CommitMemberChanges(CommitMemberChangesRequest request) {
            return base.Channel.CommitMemberChanges(request);
        }
        
        /// <remarks/>
        public SuccessFailure CommitMemberChanges(AuthHeader AuthHeader, string systemName, int runId) {
            CommitMemberChangesRequest inValue = new CommitMemberChangesRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.systemName = systemName;
            inValue.runId = runId;
            CommitMemberChangesResponse retVal = ((MembersSoap)(this)).CommitMemberChanges(inValue);
            return retVal.CommitMemberChangesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        CleanupMemberChangesResponse MembersSoap.CleanupMemberChanges(CleanupMemberChangesRequest request) {
            return base.Channel.CleanupMemberChanges(request);
        }
        
        /// <remarks/>
        public SuccessFailure CleanupMemberChanges(AuthHeader AuthHeader, string systemName) {
            CleanupMemberChangesRequest inValue = new CleanupMemberChangesRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.systemName = systemName;
            CleanupMemberChangesResponse retVal = ((MembersSoap)(this)).CleanupMemberChanges(inValue);
            return retVal.CleanupMemberChangesResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddAccountDetailsResponse MembersSoap.AddAccountDetails(AddAccountDetailsRequest request) {
            return base.Channel.AddAccountDetails(request);
        }
        
        /// <remarks/>
        public AccountDetailsResult AddAccountDetails(AuthHeader AuthHeader, AccountDetails accountDetails, Actions action) {
            AddAccountDetailsRequest inValue = new AddAccountDetailsRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.accountDetails = accountDetails;
            inValue.action = action;
            AddAccountDetailsResponse retVal = ((MembersSoap)(this)).AddAccountDetails(inValue);
            return retVal.AddAccountDetailsResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        GetCorrespondenceResponse MembersSoap.GetCorrespondence(GetCorrespondenceRequest request) {
            return base.Channel.GetCorrespondence(request);
        }
        
        /// <remarks/>
        public CorrespondenceResult GetCorrespondence(AuthHeader AuthHeader, CorrespondenceRequest filterDetails) {
            GetCorrespondenceRequest inValue = new GetCorrespondenceRequest();
            inValue.AuthHeader = AuthHeader;
            inValue.filterDetails = filterDetails;
            GetCorrespondenceResponse retVal = ((MembersSoap)(this)).GetCorrespondence(inValue);
            return retVal.GetCorrespondenceResult;
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AddCorrespondenceResponse MembersSoap.AddCorrespondence(AddCorrespondenceRequest1 request) {
            return base.Channel.AddCorrespondence(request);
        }
        
        /// <remarks/>
        public CorrespondenceAddResult AddCorrespondence(AuthHeader AuthHeader, AddCorrespondenceRequest request) {
            AddCorrespondenceRequest1 inValue = new AddCorrespondenceRequest1();
            inValue.AuthHeader = AuthHeader;
            inValue.request = request;
            AddCorrespondenceResponse retVal = ((MembersSoap)(this)).AddCorrespondence(inValue);
            return retVal.AddCorrespondenceResult;
        }
    }
}
