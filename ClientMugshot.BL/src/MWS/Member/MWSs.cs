namespace ClientMugshot.BL.MWS.Member {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMemberChangesPaged", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class GetMemberChangesPagedRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.MemberChangeInfo memberChangeInfo;
        
        public GetMemberChangesPagedRequest() {
        }
        
        public GetMemberChangesPagedRequest(ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader, ClientMugshot.BL.MWS.Member.MemberChangeInfo memberChangeInfo) {
            this.AuthHeader = AuthHeader;
            this.memberChangeInfo = memberChangeInfo;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName = "GetMemberChangesPagedResponse", WrapperNamespace = "http://www.meldarenmrm.com/memberwebservice/", IsWrapped = true)]
    public class GetMemberChangesPagedResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.MemberChanges GetMemberChangesPagedResult;
        
        public GetMemberChangesPagedResponse() {
        }
        
        public GetMemberChangesPagedResponse(ClientMugshot.BL.MWS.Member.MemberChanges GetMemberChangesPagedResult) {
            this.GetMemberChangesPagedResult = GetMemberChangesPagedResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CommitMemberChanges", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class CommitMemberChangesRequest {

        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string systemName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public int runId;
        
        public CommitMemberChangesRequest() {
        }
        
        public CommitMemberChangesRequest(ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader, string systemName, int runId) {
            this.AuthHeader = AuthHeader;
            this.systemName = systemName;
            this.runId = runId;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CommitMemberChangesResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class CommitMemberChangesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.SuccessFailure CommitMemberChangesResult;
        
        public CommitMemberChangesResponse() {
        }
        
        public CommitMemberChangesResponse(ClientMugshot.BL.MWS.Member.SuccessFailure CommitMemberChangesResult) {
            this.CommitMemberChangesResult = CommitMemberChangesResult;
        }
    }
    

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CleanupMemberChanges", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class CleanupMemberChangesRequest {
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public string systemName;
        
        public CleanupMemberChangesRequest() {
        }
        
        public CleanupMemberChangesRequest(ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader, string systemName) {
            this.AuthHeader = AuthHeader;
            this.systemName = systemName;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="CleanupMemberChangesResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class CleanupMemberChangesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.SuccessFailure CleanupMemberChangesResult;
        
        public CleanupMemberChangesResponse() {
        }
        
        public CleanupMemberChangesResponse(ClientMugshot.BL.MWS.Member.SuccessFailure CleanupMemberChangesResult) {
            this.CleanupMemberChangesResult = CleanupMemberChangesResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddAccountDetails", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class AddAccountDetailsRequest {

        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.AccountDetails accountDetails;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=1)]
        public ClientMugshot.BL.MWS.Member.Actions action;
        
        public AddAccountDetailsRequest() {
        }
        
        public AddAccountDetailsRequest(ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader, ClientMugshot.BL.MWS.Member.AccountDetails accountDetails, ClientMugshot.BL.MWS.Member.Actions action) {
            this.AuthHeader = AuthHeader;
            this.accountDetails = accountDetails;
            this.action = action;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddAccountDetailsResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class AddAccountDetailsResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.AccountDetailsResult AddAccountDetailsResult;
        
        public AddAccountDetailsResponse() {
        }
        
        public AddAccountDetailsResponse(ClientMugshot.BL.MWS.Member.AccountDetailsResult AddAccountDetailsResult) {
            this.AddAccountDetailsResult = AddAccountDetailsResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCorrespondence", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class GetCorrespondenceRequest {

        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.CorrespondenceRequest filterDetails;
        
        public GetCorrespondenceRequest() {
        }
        
        public GetCorrespondenceRequest(ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader, ClientMugshot.BL.MWS.Member.CorrespondenceRequest filterDetails) {
            this.AuthHeader = AuthHeader;
            this.filterDetails = filterDetails;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="GetCorrespondenceResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class GetCorrespondenceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.CorrespondenceResult GetCorrespondenceResult;
        
        public GetCorrespondenceResponse() {
        }
        
        public GetCorrespondenceResponse(ClientMugshot.BL.MWS.Member.CorrespondenceResult GetCorrespondenceResult) {
            this.GetCorrespondenceResult = GetCorrespondenceResult;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddCorrespondence", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class AddCorrespondenceRequest1 {

        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
        public ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader;

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.AddCorrespondenceRequest request;
        
        public AddCorrespondenceRequest1() {
        }
        
        public AddCorrespondenceRequest1(ClientMugshot.BL.MWS.Member.AuthHeader AuthHeader, ClientMugshot.BL.MWS.Member.AddCorrespondenceRequest request) {
            this.AuthHeader = AuthHeader;
            this.request = request;
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AddCorrespondenceResponse", WrapperNamespace="http://www.meldarenmrm.com/memberwebservice/", IsWrapped=true)]
    public class AddCorrespondenceResponse {

        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/", Order=0)]
        public ClientMugshot.BL.MWS.Member.CorrespondenceAddResult AddCorrespondenceResult;
        
        public AddCorrespondenceResponse() {
        }
        
        public AddCorrespondenceResponse(ClientMugshot.BL.MWS.Member.CorrespondenceAddResult AddCorrespondenceResult) {
            this.AddCorrespondenceResult = AddCorrespondenceResult;
        }
    }
}
