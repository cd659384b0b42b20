namespace ClientMugshot.BL.MWS.Member {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.ServiceModel;
    using System.Xml.Serialization;
    
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public class ScreenProfile : BaseBusinessObject {
        
        private string _ProfileDescriptionField;
        
        private int _FieldIDField;
        
        private FieldStatus _FieldStatusField;
        
        private string _ProfileIdField;
        
        private int _SectionIDField;
        
        private int _SortOrderField;
        
        private string _ProfileSectionDescriptionField;
        
        private int _SectionTypeField;
        
        private bool _IsUserFieldField;
        
        private int _UserFieldIdField;
        
        private userField _userFieldField;
        
        private string profileDescriptionField;
        
        private int fieldIDField;
        
        private int userFieldIdField;
        
        private bool isUserFieldField;
        
        private FieldStatus fieldStatusField;
        
        private string profileIdField;
        
        private int sectionIDField;
        
        private int sortOrderField;
        
        private string profileSectionDescriptionField;
        
        private int sectionTypeField;
        
        private userField userFieldField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string _ProfileDescription {
            get {
                return this._ProfileDescriptionField;
            }
            set {
                this._ProfileDescriptionField = value;
                this.RaisePropertyChanged("_ProfileDescription");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int _FieldID {
            get {
                return this._FieldIDField;
            }
            set {
                this._FieldIDField = value;
                this.RaisePropertyChanged("_FieldID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public FieldStatus _FieldStatus {
            get {
                return this._FieldStatusField;
            }
            set {
                this._FieldStatusField = value;
                this.RaisePropertyChanged("_FieldStatus");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string _ProfileId {
            get {
                return this._ProfileIdField;
            }
            set {
                this._ProfileIdField = value;
                this.RaisePropertyChanged("_ProfileId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int _SectionID {
            get {
                return this._SectionIDField;
            }
            set {
                this._SectionIDField = value;
                this.RaisePropertyChanged("_SectionID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int _SortOrder {
            get {
                return this._SortOrderField;
            }
            set {
                this._SortOrderField = value;
                this.RaisePropertyChanged("_SortOrder");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string _ProfileSectionDescription {
            get {
                return this._ProfileSectionDescriptionField;
            }
            set {
                this._ProfileSectionDescriptionField = value;
                this.RaisePropertyChanged("_ProfileSectionDescription");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public int _SectionType {
            get {
                return this._SectionTypeField;
            }
            set {
                this._SectionTypeField = value;
                this.RaisePropertyChanged("_SectionType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public bool _IsUserField {
            get {
                return this._IsUserFieldField;
            }
            set {
                this._IsUserFieldField = value;
                this.RaisePropertyChanged("_IsUserField");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int _UserFieldId {
            get {
                return this._UserFieldIdField;
            }
            set {
                this._UserFieldIdField = value;
                this.RaisePropertyChanged("_UserFieldId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public userField _userField {
            get {
                return this._userFieldField;
            }
            set {
                this._userFieldField = value;
                this.RaisePropertyChanged("_userField");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string ProfileDescription {
            get {
                return this.profileDescriptionField;
            }
            set {
                this.profileDescriptionField = value;
                this.RaisePropertyChanged("ProfileDescription");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public int FieldID {
            get {
                return this.fieldIDField;
            }
            set {
                this.fieldIDField = value;
                this.RaisePropertyChanged("FieldID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public int UserFieldId {
            get {
                return this.userFieldIdField;
            }
            set {
                this.userFieldIdField = value;
                this.RaisePropertyChanged("UserFieldId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public bool IsUserField {
            get {
                return this.isUserFieldField;
            }
            set {
                this.isUserFieldField = value;
                this.RaisePropertyChanged("IsUserField");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public FieldStatus FieldStatus {
            get {
                return this.fieldStatusField;
            }
            set {
                this.fieldStatusField = value;
                this.RaisePropertyChanged("FieldStatus");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string ProfileId {
            get {
                return this.profileIdField;
            }
            set {
                this.profileIdField = value;
                this.RaisePropertyChanged("ProfileId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public int SectionID {
            get {
                return this.sectionIDField;
            }
            set {
                this.sectionIDField = value;
                this.RaisePropertyChanged("SectionID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public int SortOrder {
            get {
                return this.sortOrderField;
            }
            set {
                this.sortOrderField = value;
                this.RaisePropertyChanged("SortOrder");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string ProfileSectionDescription {
            get {
                return this.profileSectionDescriptionField;
            }
            set {
                this.profileSectionDescriptionField = value;
                this.RaisePropertyChanged("ProfileSectionDescription");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public int SectionType {
            get {
                return this.sectionTypeField;
            }
            set {
                this.sectionTypeField = value;
                this.RaisePropertyChanged("SectionType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public userField UserField {
            get {
                return this.userFieldField;
            }
            set {
                this.userFieldField = value;
                this.RaisePropertyChanged("UserField");
            }
        }
    }
}
namespace ClientMugshot.BL.MWS.Member {
    using System;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.ServiceModel;
    using System.ComponentModel;
    
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="MemberSearchByUserField", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class MemberSearchByUserFieldRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string userFieldName;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public string userFieldValue;
        
        public MemberSearchByUserFieldRequest() {
        }
        
        public MemberSearchByUserFieldRequest(AuthHeader AuthHeader, string userFieldName, string userFieldValue) {
            this.AuthHeader = AuthHeader;
            this.userFieldName = userFieldName;
            this.userFieldValue = userFieldValue;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="MemberSearchByUserFieldResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class MemberSearchByUserFieldResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int MemberSearchByUserFieldResult;
        
        public MemberSearchByUserFieldResponse() {
        }
        
        public MemberSearchByUserFieldResponse(int MemberSearchByUserFieldResult) {
            this.MemberSearchByUserFieldResult = MemberSearchByUserFieldResult;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="MemberSearchByCardID", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class MemberSearchByCardIDRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string cardID;
        
        public MemberSearchByCardIDRequest() {
        }
        
        public MemberSearchByCardIDRequest(AuthHeader AuthHeader, string cardID) {
            this.AuthHeader = AuthHeader;
            this.cardID = cardID;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="MemberSearchByCardIDResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class MemberSearchByCardIDResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int MemberSearchByCardIDResult;
        
        public MemberSearchByCardIDResponse() {
        }
        
        public MemberSearchByCardIDResponse(int MemberSearchByCardIDResult) {
            this.MemberSearchByCardIDResult = MemberSearchByCardIDResult;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="GetMemberPicture", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class GetMemberPictureRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberId;
        
        public GetMemberPictureRequest() {
        }
        
        public GetMemberPictureRequest(AuthHeader AuthHeader, int memberId) {
            this.AuthHeader = AuthHeader;
            this.memberId = memberId;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="GetMemberPictureResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class GetMemberPictureResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string GetMemberPictureResult;
        
        public GetMemberPictureResponse() {
        }
        
        public GetMemberPictureResponse(string GetMemberPictureResult) {
            this.GetMemberPictureResult = GetMemberPictureResult;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="AddPicture", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class AddPictureRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberID;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public string base64EncodedImage;
        
        public AddPictureRequest() {
        }
        
        public AddPictureRequest(AuthHeader AuthHeader, int memberID, string base64EncodedImage) {
            this.AuthHeader = AuthHeader;
            this.memberID = memberID;
            this.base64EncodedImage = base64EncodedImage;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="AddPictureResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class AddPictureResponse {
        
        public AddPictureResponse() {
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="CreateValidMember", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class CreateValidMemberRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member newMember;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public bool isDuplicateAllowed;
        
        public CreateValidMemberRequest() {
        }
        
        public CreateValidMemberRequest(AuthHeader AuthHeader, Member newMember, bool isDuplicateAllowed) {
            this.AuthHeader = AuthHeader;
            this.newMember = newMember;
            this.isDuplicateAllowed = isDuplicateAllowed;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="CreateMember", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class CreateMemberRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member newMember;
        
        public CreateMemberRequest() {
        }
        
        public CreateMemberRequest(AuthHeader AuthHeader, Member newMember) {
            this.AuthHeader = AuthHeader;
            this.newMember = newMember;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="CreateMemberResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class CreateMemberResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int CreateMemberResult;
        
        public CreateMemberResponse() {
        }
        
        public CreateMemberResponse(int CreateMemberResult) {
            this.CreateMemberResult = CreateMemberResult;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="EditMember", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class EditMemberRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member updatedMember;
        
        public EditMemberRequest() {
        }
        
        public EditMemberRequest(AuthHeader AuthHeader, Member updatedMember) {
            this.AuthHeader = AuthHeader;
            this.updatedMember = updatedMember;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="CreateOrUpdateMember", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class CreateOrUpdateMemberRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member inputMember;
        
        public CreateOrUpdateMemberRequest() {
        }
        
        public CreateOrUpdateMemberRequest(AuthHeader AuthHeader, Member inputMember) {
            this.AuthHeader = AuthHeader;
            this.inputMember = inputMember;
        }
    }

    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="GetTemplateMember", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class GetTemplateMemberRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        public GetTemplateMemberRequest() {
        }
        
        public GetTemplateMemberRequest(AuthHeader AuthHeader) {
            this.AuthHeader = AuthHeader;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="GetTemplateMemberResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class GetTemplateMemberResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public Member GetTemplateMemberResult;
        
        public GetTemplateMemberResponse() {
        }
        
        public GetTemplateMemberResponse(Member GetTemplateMemberResult) {
            this.GetTemplateMemberResult = GetTemplateMemberResult;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="GetScreenProfileList", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class GetScreenProfileListRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string profileId;
        
        public GetScreenProfileListRequest() {
        }
        
        public GetScreenProfileListRequest(AuthHeader AuthHeader, string profileId) {
            this.AuthHeader = AuthHeader;
            this.profileId = profileId;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="GetScreenProfileListResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class GetScreenProfileListResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ScreenProfile[] GetScreenProfileListResult;
        
        public GetScreenProfileListResponse() {
        }
        
        public GetScreenProfileListResponse(ScreenProfile[] GetScreenProfileListResult) {
            this.GetScreenProfileListResult = GetScreenProfileListResult;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="RetrieveMember", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class RetrieveMemberRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int memberID;
        
        public RetrieveMemberRequest() {
        }
        
        public RetrieveMemberRequest(AuthHeader AuthHeader, int memberID) {
            this.AuthHeader = AuthHeader;
            this.memberID = memberID;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="CheckMember", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class CheckMemberRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string firstname;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public string surname;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=2)]
        public System.DateTime birthDate;
        
        public CheckMemberRequest() {
        }
        
        public CheckMemberRequest(AuthHeader AuthHeader, string firstname, string surname, System.DateTime birthDate) {
            this.AuthHeader = AuthHeader;
            this.firstname = firstname;
            this.surname = surname;
            this.birthDate = birthDate;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="VerifyMember", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class VerifyMemberRequest {
        
        [MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public AuthHeader AuthHeader;
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public MemberFilter filters;
        
        public VerifyMemberRequest() {
        }
        
        public VerifyMemberRequest(AuthHeader AuthHeader, MemberFilter filters) {
            this.AuthHeader = AuthHeader;
            this.filters = filters;
        }
    }
    
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [MessageContractAttribute(WrapperName="VerifyMemberResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    [DebuggerStepThroughAttribute()]
    [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    public class VerifyMemberResponse {
        
        [MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public int[] VerifyMemberResult;
        
        public VerifyMemberResponse() {
        }
        
        public VerifyMemberResponse(int[] VerifyMemberResult) {
            this.VerifyMemberResult = VerifyMemberResult;
        }
    }
}
