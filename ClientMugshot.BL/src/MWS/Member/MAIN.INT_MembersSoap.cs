namespace ClientMugshot.BL.MWS.Member {
    using System.ServiceModel;
    using System;
    using System.Xml.Serialization;
    using ClientMugshot.BL.MWS;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", ConfigurationName="MWS.Member.MembersSoap")]
    public interface MembersSoap {
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/MemberSearchByUserField", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MemberSearchByUserFieldResponse MemberSearchByUserField(MemberSearchByUserFieldRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/MemberSearchByCardID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        MemberSearchByCardIDResponse MemberSearchByCardID(MemberSearchByCardIDRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetMemberPicture", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMemberPictureResponse GetMemberPicture(GetMemberPictureRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/AddPicture", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddPictureResponse AddPicture(AddPictureRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CreateValidMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateValidMemberResponse CreateValidMember(CreateValidMemberRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CreateMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateMemberResponse CreateMember(CreateMemberRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/EditMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EditMemberResponse EditMember(EditMemberRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CreateOrUpdateMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreateOrUpdateMemberResponse CreateOrUpdateMember(CreateOrUpdateMemberRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetTemplateMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetTemplateMemberResponse GetTemplateMember(GetTemplateMemberRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetScreenProfileList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetScreenProfileListResponse GetScreenProfileList(GetScreenProfileListRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/RetrieveMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RetrieveMemberResponse RetrieveMember(RetrieveMemberRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CheckMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CheckMemberResponse CheckMember(CheckMemberRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/VerifyMember", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        VerifyMemberResponse VerifyMember(VerifyMemberRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CheckMemberID", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CheckMemberIDResponse CheckMemberID(CheckMemberIDRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CheckMemberLogin", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CheckMemberLoginResponse CheckMemberLogin(CheckMemberLoginRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetMemberSubscriptions", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMemberSubscriptionsResponse GetMemberSubscriptions(GetMemberSubscriptionsRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetMemberBookings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMemberBookingsResponse GetMemberBookings(GetMemberBookingsRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetMemberBookingsWithProducts", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMemberBookingsWithProductsResponse GetMemberBookingsWithProducts(GetMemberBookingsWithProductsRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetMemberRelationList", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMemberRelationListResponse GetMemberRelationList(GetMemberRelationListRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetMemberSearch", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMemberSearchResponse GetMemberSearch(GetMemberSearchRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CheckMemberEmail", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CheckMemberEmailResponse CheckMemberEmail(CheckMemberEmailRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/AmendLoyalty", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AmendLoyaltyResponse AmendLoyalty(AmendLoyaltyRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/RetrieveLoyalty", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RetrieveLoyaltyResponse RetrieveLoyalty(RetrieveLoyaltyRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetAttendanceHistory", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetAttendanceHistoryResponse GetAttendanceHistory(GetAttendanceHistoryRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/UnHotlistCard", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UnHotlistCardResponse UnHotlistCard(UnHotlistCardRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetMemberChanges", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMemberChangesResponse GetMemberChanges(GetMemberChangesRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetMemberChangesPaged", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMemberChangesPagedResponse GetMemberChangesPaged(GetMemberChangesPagedRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CommitMemberChanges", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CommitMemberChangesResponse CommitMemberChanges(CommitMemberChangesRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/CleanupMemberChanges", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CleanupMemberChangesResponse CleanupMemberChanges(CleanupMemberChangesRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/AddAccountDetails", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddAccountDetailsResponse AddAccountDetails(AddAccountDetailsRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/GetCorrespondence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCorrespondenceResponse GetCorrespondence(GetCorrespondenceRequest request);
        
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ContactDetails))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseBusinessObject))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(UserField))]
        [System.ServiceModel.OperationContractAttribute(Action="http://www.meldarenmrm.com/memberwebservice/AddCorrespondence", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        AddCorrespondenceResponse AddCorrespondence(AddCorrespondenceRequest1 request);
    }
}
