namespace ClientMugshot.BL.MWS.Member {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public enum AuddisActions {
        
        /// <remarks/>
        NoAction,
        
        /// <remarks/>
        Required,
    }
}
