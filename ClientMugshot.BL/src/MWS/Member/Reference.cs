namespace ClientMugshot.BL.MWS.Member {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.telsaren.com/memberwebservice/")]
    public class HomeContactDetails : ContactDetails {

		private int hOMECOUNTRY_MAXLENField;

		private int hOMEEMAIL_MAXLENField;

		private int hOMEFAX_MAXLENField;

		private int hOMELOCALITY_MAXLENField;

		private int hOMEPOSTCODE_MAXLENField;

		private int hOMEPROPERTY_MAXLENField;

		private int hOMEREGION_MAXLENField;

		private int hOMESTREET_MAXLENField;

		private int hOMETELEPHONE_MAXLENField;

		private int hOMETELEPHONETAPI_MAXLENField;

		private int hOMETOWN_MAXLENField;

		private int iNHERITHOMEADDRESS_MAXLENField;

		private int mOBILETELEPHONE_MAXLENField;

		private int mOBILETELEPHONETAPI_MAXLENField;

		private string homeCountryField;

		private string homeEmailField;

		private string homeFaxField;

		private string homeLocalityField;

		private string homePostCodeField;

		private string homePropertyField;

		private string homeRegionField;

		private string homeStreetField;

		private string homeTelephoneField;

		private string homeTelephoneTAPIField;

		private string homeTownField;

		private string inheritHomeAddressField;

		private string mobileTelephoneField;

		private string mobileTelephoneTAPIField;
		[System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int HOMECOUNTRY_MAXLEN {
            get {
                return this.hOMECOUNTRY_MAXLENField;
            }
            set {
                this.hOMECOUNTRY_MAXLENField = value;
                this.RaisePropertyChanged("HOMECOUNTRY_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int HOMEEMAIL_MAXLEN {
            get {
                return this.hOMEEMAIL_MAXLENField;
            }
            set {
                this.hOMEEMAIL_MAXLENField = value;
                this.RaisePropertyChanged("HOMEEMAIL_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int HOMEFAX_MAXLEN {
            get {
                return this.hOMEFAX_MAXLENField;
            }
            set {
                this.hOMEFAX_MAXLENField = value;
                this.RaisePropertyChanged("HOMEFAX_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int HOMELOCALITY_MAXLEN {
            get {
                return this.hOMELOCALITY_MAXLENField;
            }
            set {
                this.hOMELOCALITY_MAXLENField = value;
                this.RaisePropertyChanged("HOMELOCALITY_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int HOMEPOSTCODE_MAXLEN {
            get {
                return this.hOMEPOSTCODE_MAXLENField;
            }
            set {
                this.hOMEPOSTCODE_MAXLENField = value;
                this.RaisePropertyChanged("HOMEPOSTCODE_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int HOMEPROPERTY_MAXLEN {
            get {
                return this.hOMEPROPERTY_MAXLENField;
            }
            set {
                this.hOMEPROPERTY_MAXLENField = value;
                this.RaisePropertyChanged("HOMEPROPERTY_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int HOMEREGION_MAXLEN {
            get {
                return this.hOMEREGION_MAXLENField;
            }
            set {
                this.hOMEREGION_MAXLENField = value;
                this.RaisePropertyChanged("HOMEREGION_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public int HOMESTREET_MAXLEN {
            get {
                return this.hOMESTREET_MAXLENField;
            }
            set {
                this.hOMESTREET_MAXLENField = value;
                this.RaisePropertyChanged("HOMESTREET_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public int HOMETELEPHONE_MAXLEN {
            get {
                return this.hOMETELEPHONE_MAXLENField;
            }
            set {
                this.hOMETELEPHONE_MAXLENField = value;
                this.RaisePropertyChanged("HOMETELEPHONE_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int HOMETELEPHONETAPI_MAXLEN {
            get {
                return this.hOMETELEPHONETAPI_MAXLENField;
            }
            set {
                this.hOMETELEPHONETAPI_MAXLENField = value;
                this.RaisePropertyChanged("HOMETELEPHONETAPI_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public int HOMETOWN_MAXLEN {
            get {
                return this.hOMETOWN_MAXLENField;
            }
            set {
                this.hOMETOWN_MAXLENField = value;
                this.RaisePropertyChanged("HOMETOWN_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int INHERITHOMEADDRESS_MAXLEN {
            get {
                return this.iNHERITHOMEADDRESS_MAXLENField;
            }
            set {
                this.iNHERITHOMEADDRESS_MAXLENField = value;
                this.RaisePropertyChanged("INHERITHOMEADDRESS_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public int MOBILETELEPHONE_MAXLEN {
            get {
                return this.mOBILETELEPHONE_MAXLENField;
            }
            set {
                this.mOBILETELEPHONE_MAXLENField = value;
                this.RaisePropertyChanged("MOBILETELEPHONE_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public int MOBILETELEPHONETAPI_MAXLEN {
            get {
                return this.mOBILETELEPHONETAPI_MAXLENField;
            }
            set {
                this.mOBILETELEPHONETAPI_MAXLENField = value;
                this.RaisePropertyChanged("MOBILETELEPHONETAPI_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string HomeCountry {
            get {
                return this.homeCountryField;
            }
            set {
                this.homeCountryField = value;
                this.RaisePropertyChanged("HomeCountry");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string HomeEmail {
            get {
                return this.homeEmailField;
            }
            set {
                this.homeEmailField = value;
                this.RaisePropertyChanged("HomeEmail");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string HomeFax {
            get {
                return this.homeFaxField;
            }
            set {
                this.homeFaxField = value;
                this.RaisePropertyChanged("HomeFax");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string HomeLocality {
            get {
                return this.homeLocalityField;
            }
            set {
                this.homeLocalityField = value;
                this.RaisePropertyChanged("HomeLocality");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string HomePostCode {
            get {
                return this.homePostCodeField;
            }
            set {
                this.homePostCodeField = value;
                this.RaisePropertyChanged("HomePostCode");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string HomeProperty {
            get {
                return this.homePropertyField;
            }
            set {
                this.homePropertyField = value;
                this.RaisePropertyChanged("HomeProperty");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string HomeRegion {
            get {
                return this.homeRegionField;
            }
            set {
                this.homeRegionField = value;
                this.RaisePropertyChanged("HomeRegion");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string HomeStreet {
            get {
                return this.homeStreetField;
            }
            set {
                this.homeStreetField = value;
                this.RaisePropertyChanged("HomeStreet");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string HomeTelephone {
            get {
                return this.homeTelephoneField;
            }
            set {
                this.homeTelephoneField = value;
                this.RaisePropertyChanged("HomeTelephone");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string HomeTelephoneTAPI {
            get {
                return this.homeTelephoneTAPIField;
            }
            set {
                this.homeTelephoneTAPIField = value;
                this.RaisePropertyChanged("HomeTelephoneTAPI");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public string HomeTown {
            get {
                return this.homeTownField;
            }
            set {
                this.homeTownField = value;
                this.RaisePropertyChanged("HomeTown");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string InheritHomeAddress {
            get {
                return this.inheritHomeAddressField;
            }
            set {
                this.inheritHomeAddressField = value;
                this.RaisePropertyChanged("InheritHomeAddress");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string MobileTelephone {
            get {
                return this.mobileTelephoneField;
            }
            set {
                this.mobileTelephoneField = value;
                this.RaisePropertyChanged("MobileTelephone");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string MobileTelephoneTAPI {
            get {
                return this.mobileTelephoneTAPIField;
            }
            set {
                this.mobileTelephoneTAPIField = value;
                this.RaisePropertyChanged("MobileTelephoneTAPI");
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://www.telsaren.com/memberwebservice/")]
    public class WorkContactDetails : ContactDetails {

        private int iNHERITWORKADDRESS_MAXLENField;

        private int wORKCOMPANY_MAXLENField;

        private int wORKCOUNTRY_MAXLENField;

        private int wORKDEPARTMENT_MAXLENField;

        private int wORKEMAIL_MAXLENField;

        private int wORKFAX_MAXLENField;

        private int wORKJOBTITLE_MAXLENField;

        private int wORKLOCALITY_MAXLENField;

        private int wORKPOSTCODE_MAXLENField;

        private int wORKPROPERTY_MAXLENField;

        private int wORKREGION_MAXLENField;

        private int wORKSTREET_MAXLENField;

        private int wORKTELEPHONE_MAXLENField;

        private int wORKTELEPHONEEXTENSION_MAXLENField;

        private int wORKTELEPHONETAPI_MAXLENField;

        private int wORKTOWN_MAXLENField;

        private string inheritWorkAddressField;

        private string workTownField;

        private string workTelephoneTAPIField;

        private string workTelephoneExtensionField;

        private string workTelephoneField;

        private string workStreetField;

        private string workRegionField;

        private string workPropertyField;

        private string workPostCodeField;

        private string workLocalityField;

        private string workJobTitleField;

        private string workFaxField;

        private string workEmailField;

        private string workDepartmentField;

        private string workCountryField;

        private string workCompanyField;
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int INHERITWORKADDRESS_MAXLEN {
            get {
                return this.iNHERITWORKADDRESS_MAXLENField;
            }
            set {
                this.iNHERITWORKADDRESS_MAXLENField = value;
                this.RaisePropertyChanged("INHERITWORKADDRESS_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int WORKCOMPANY_MAXLEN {
            get {
                return this.wORKCOMPANY_MAXLENField;
            }
            set {
                this.wORKCOMPANY_MAXLENField = value;
                this.RaisePropertyChanged("WORKCOMPANY_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int WORKCOUNTRY_MAXLEN {
            get {
                return this.wORKCOUNTRY_MAXLENField;
            }
            set {
                this.wORKCOUNTRY_MAXLENField = value;
                this.RaisePropertyChanged("WORKCOUNTRY_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int WORKDEPARTMENT_MAXLEN {
            get {
                return this.wORKDEPARTMENT_MAXLENField;
            }
            set {
                this.wORKDEPARTMENT_MAXLENField = value;
                this.RaisePropertyChanged("WORKDEPARTMENT_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int WORKEMAIL_MAXLEN {
            get {
                return this.wORKEMAIL_MAXLENField;
            }
            set {
                this.wORKEMAIL_MAXLENField = value;
                this.RaisePropertyChanged("WORKEMAIL_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int WORKFAX_MAXLEN {
            get {
                return this.wORKFAX_MAXLENField;
            }
            set {
                this.wORKFAX_MAXLENField = value;
                this.RaisePropertyChanged("WORKFAX_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int WORKJOBTITLE_MAXLEN {
            get {
                return this.wORKJOBTITLE_MAXLENField;
            }
            set {
                this.wORKJOBTITLE_MAXLENField = value;
                this.RaisePropertyChanged("WORKJOBTITLE_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public int WORKLOCALITY_MAXLEN {
            get {
                return this.wORKLOCALITY_MAXLENField;
            }
            set {
                this.wORKLOCALITY_MAXLENField = value;
                this.RaisePropertyChanged("WORKLOCALITY_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public int WORKPOSTCODE_MAXLEN {
            get {
                return this.wORKPOSTCODE_MAXLENField;
            }
            set {
                this.wORKPOSTCODE_MAXLENField = value;
                this.RaisePropertyChanged("WORKPOSTCODE_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public int WORKPROPERTY_MAXLEN {
            get {
                return this.wORKPROPERTY_MAXLENField;
            }
            set {
                this.wORKPROPERTY_MAXLENField = value;
                this.RaisePropertyChanged("WORKPROPERTY_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public int WORKREGION_MAXLEN {
            get {
                return this.wORKREGION_MAXLENField;
            }
            set {
                this.wORKREGION_MAXLENField = value;
                this.RaisePropertyChanged("WORKREGION_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int WORKSTREET_MAXLEN {
            get {
                return this.wORKSTREET_MAXLENField;
            }
            set {
                this.wORKSTREET_MAXLENField = value;
                this.RaisePropertyChanged("WORKSTREET_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public int WORKTELEPHONE_MAXLEN {
            get {
                return this.wORKTELEPHONE_MAXLENField;
            }
            set {
                this.wORKTELEPHONE_MAXLENField = value;
                this.RaisePropertyChanged("WORKTELEPHONE_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public int WORKTELEPHONEEXTENSION_MAXLEN {
            get {
                return this.wORKTELEPHONEEXTENSION_MAXLENField;
            }
            set {
                this.wORKTELEPHONEEXTENSION_MAXLENField = value;
                this.RaisePropertyChanged("WORKTELEPHONEEXTENSION_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public int WORKTELEPHONETAPI_MAXLEN {
            get {
                return this.wORKTELEPHONETAPI_MAXLENField;
            }
            set {
                this.wORKTELEPHONETAPI_MAXLENField = value;
                this.RaisePropertyChanged("WORKTELEPHONETAPI_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public int WORKTOWN_MAXLEN {
            get {
                return this.wORKTOWN_MAXLENField;
            }
            set {
                this.wORKTOWN_MAXLENField = value;
                this.RaisePropertyChanged("WORKTOWN_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string InheritWorkAddress {
            get {
                return this.inheritWorkAddressField;
            }
            set {
                this.inheritWorkAddressField = value;
                this.RaisePropertyChanged("InheritWorkAddress");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string WorkTown {
            get {
                return this.workTownField;
            }
            set {
                this.workTownField = value;
                this.RaisePropertyChanged("WorkTown");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string WorkTelephoneTAPI {
            get {
                return this.workTelephoneTAPIField;
            }
            set {
                this.workTelephoneTAPIField = value;
                this.RaisePropertyChanged("WorkTelephoneTAPI");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string WorkTelephoneExtension {
            get {
                return this.workTelephoneExtensionField;
            }
            set {
                this.workTelephoneExtensionField = value;
                this.RaisePropertyChanged("WorkTelephoneExtension");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string WorkTelephone {
            get {
                return this.workTelephoneField;
            }
            set {
                this.workTelephoneField = value;
                this.RaisePropertyChanged("WorkTelephone");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string WorkStreet {
            get {
                return this.workStreetField;
            }
            set {
                this.workStreetField = value;
                this.RaisePropertyChanged("WorkStreet");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string WorkRegion {
            get {
                return this.workRegionField;
            }
            set {
                this.workRegionField = value;
                this.RaisePropertyChanged("WorkRegion");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string WorkProperty {
            get {
                return this.workPropertyField;
            }
            set {
                this.workPropertyField = value;
                this.RaisePropertyChanged("WorkProperty");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public string WorkPostCode {
            get {
                return this.workPostCodeField;
            }
            set {
                this.workPostCodeField = value;
                this.RaisePropertyChanged("WorkPostCode");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string WorkLocality {
            get {
                return this.workLocalityField;
            }
            set {
                this.workLocalityField = value;
                this.RaisePropertyChanged("WorkLocality");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string WorkJobTitle {
            get {
                return this.workJobTitleField;
            }
            set {
                this.workJobTitleField = value;
                this.RaisePropertyChanged("WorkJobTitle");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string WorkFax {
            get {
                return this.workFaxField;
            }
            set {
                this.workFaxField = value;
                this.RaisePropertyChanged("WorkFax");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public string WorkEmail {
            get {
                return this.workEmailField;
            }
            set {
                this.workEmailField = value;
                this.RaisePropertyChanged("WorkEmail");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string WorkDepartment {
            get {
                return this.workDepartmentField;
            }
            set {
                this.workDepartmentField = value;
                this.RaisePropertyChanged("WorkDepartment");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public string WorkCountry {
            get {
                return this.workCountryField;
            }
            set {
                this.workCountryField = value;
                this.RaisePropertyChanged("WorkCountry");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public string WorkCompany {
            get {
                return this.workCompanyField;
            }
            set {
                this.workCompanyField = value;
                this.RaisePropertyChanged("WorkCompany");
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.telsaren.com/memberwebservice/")]
    public class CorporateDetails : object, System.ComponentModel.INotifyPropertyChanged {

		private int iNHERITCCWORKADDRESS_MAXLENField;

		private byte corporateContactIndField;

		private int corporateIDField;

		private byte corporatePrimaryContactIndField;

		private byte ignoreCorporateSubsIndField;

		private string inheritCCWorkAddressField;
		[System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int INHERITCCWORKADDRESS_MAXLEN {
            get {
                return this.iNHERITCCWORKADDRESS_MAXLENField;
            }
            set {
                this.iNHERITCCWORKADDRESS_MAXLENField = value;
                this.RaisePropertyChanged("INHERITCCWORKADDRESS_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public byte CorporateContactInd {
            get {
                return this.corporateContactIndField;
            }
            set {
                this.corporateContactIndField = value;
                this.RaisePropertyChanged("CorporateContactInd");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int CorporateID {
            get {
                return this.corporateIDField;
            }
            set {
                this.corporateIDField = value;
                this.RaisePropertyChanged("CorporateID");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public byte CorporatePrimaryContactInd {
            get {
                return this.corporatePrimaryContactIndField;
            }
            set {
                this.corporatePrimaryContactIndField = value;
                this.RaisePropertyChanged("CorporatePrimaryContactInd");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public byte IgnoreCorporateSubsInd {
            get {
                return this.ignoreCorporateSubsIndField;
            }
            set {
                this.ignoreCorporateSubsIndField = value;
                this.RaisePropertyChanged("IgnoreCorporateSubsInd");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string InheritCCWorkAddress {
            get {
                return this.inheritCCWorkAddressField;
            }
            set {
                this.inheritCCWorkAddressField = value;
                this.RaisePropertyChanged("InheritCCWorkAddress");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.233")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.telsaren.com/memberwebservice/")]
    public class ConnectAndKiosk : object, System.ComponentModel.INotifyPropertyChanged {

		private int lOGINID_MAXLENField;

		private int pASSWORD_MAXLENField;

		private int kioskLoginAttemptsField;

		private string loginIDField;

		private string passwordField;

		private short pINField;

		private int webLoginAttemptsField;
		[System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public int LOGINID_MAXLEN {
            get {
                return this.lOGINID_MAXLENField;
            }
            set {
                this.lOGINID_MAXLENField = value;
                this.RaisePropertyChanged("LOGINID_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int PASSWORD_MAXLEN {
            get {
                return this.pASSWORD_MAXLENField;
            }
            set {
                this.pASSWORD_MAXLENField = value;
                this.RaisePropertyChanged("PASSWORD_MAXLEN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int KioskLoginAttempts {
            get {
                return this.kioskLoginAttemptsField;
            }
            set {
                this.kioskLoginAttemptsField = value;
                this.RaisePropertyChanged("KioskLoginAttempts");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string LoginID {
            get {
                return this.loginIDField;
            }
            set {
                this.loginIDField = value;
                this.RaisePropertyChanged("LoginID");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string Password {
            get {
                return this.passwordField;
            }
            set {
                this.passwordField = value;
                this.RaisePropertyChanged("Password");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public short PIN {
            get {
                return this.pINField;
            }
            set {
                this.pINField = value;
                this.RaisePropertyChanged("PIN");
            }
        }
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public int WebLoginAttempts {
            get {
                return this.webLoginAttemptsField;
            }
            set {
                this.webLoginAttemptsField = value;
                this.RaisePropertyChanged("WebLoginAttempts");
            }
        }
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
