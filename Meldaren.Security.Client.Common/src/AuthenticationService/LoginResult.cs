namespace Meldaren.Security.Client.Common.AuthenticationService {
    using System.Runtime.Serialization;
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="UserCredentials", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Core")]
    [System.SerializableAttribute()]
    public class UserCredentials : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string UserName { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Password { get; set; }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="LoginResult", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Core")]
    [System.SerializableAttribute()]
    public class LoginResult : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public System.Nullable<System.Guid> AuthToken { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Meldaren.Leisure.Security.Entities.User LoggedInUser { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message { get; set; }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public Meldaren.Security.Client.Common.AuthenticationService.ResultStatus Status { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="ResultStatus", Namespace="http://schemas.datacontract.org/2004/07/Meldaren.Leisure.Security.Core")]
    public enum ResultStatus : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Success = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Failure = 1,
    }
}
