namespace ClientMugshot.BL.MWS.Member {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.meldarenmrm.com/memberwebservice/")]
    public enum CollectionInterfaceInd {
        
        /// <remarks/>
        Manual,
        
        /// <remarks/>
        Direct_Debit,
        
        /// <remarks/>
        Credit_Card,
        
        /// <remarks/>
        External,
        
        /// <remarks/>
        Smart_Card,
        
        /// <remarks/>
        Cashless_Account,
        
        /// <remarks/>
        Loyalty_Points,
        
        /// <remarks/>
        Online_Authorisation,
        
        /// <remarks/>
        Invoicing_Account,
        
        /// <remarks/>
        EFT,
    }
}
