using MeldaRen.Core.Buisness;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;


namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Serialized to XML as SitePriceLevel with renamed elements, so changing those names changes
    /// the XML clients read.
    /// </summary>
    [XmlType(TypeName = "SitePriceLevel")]
    public class PriceLevelsInfoOverride
    {
        /// <summary>
        /// The Id of the Price level - possibly the same across multiple sites
        /// </summary>
        [DataMember][XmlElement("Id")]public string ID {get;set;}
        /// <summary>
        /// Site the override relates to
        /// </summary>
        [DataMember][XmlElement("SiteId")]public string SiteID {get;set;}
        
        /// <summary>
        /// Description of the price level specified for the site
        /// </summary>
        [DataMember][XmlElement("SiteDescription")]public string DescriptionOverride {get;set;}

        /// <summary>
        /// Global description for all sites if not overridden
        /// </summary>
        [DataMember]public string GlobalDescription { get; set; }

    }

    /// <summary>
    /// The DataMember attributes take effect only if this class is used as a DataContract; without
    /// that attribute WCF serializes its public members by default.
    /// </summary>
    public class PriceLevelsInfo
    {
        /// <summary>
        /// Upper age range attached to this price level (only if the age range band for this price level is 'Use Members Age Band')
        /// </summary>
        [DataMember]public Int32 AgeRangeEnd { get; set; }
        /// <summary>
        /// Lower age range attached to this price level (only if the age range band for this price level is 'Use Members Age Band')
        /// </summary>
        [DataMember]public Int32 AgeRangeStart { get; set; }
        /// <summary>
        /// Variant letter identification
        /// </summary>
        [DataMember]public string Description { get; set; }
        /// <summary>
        /// Retrieve by ID
        /// </summary>
        [DataMember]public string ID { get; set; }
        /// <summary>
        /// Variant letter identification
        /// </summary>
        [DataMember]public string InfringementPriceLevelID { get; set; }
        /// <summary>
        /// Points required to get discount
        /// </summary>
        [DataMember]public double LoyaltyPointThreshold { get; set; }
        /// <summary>
        /// Prices are available to members only from check-in terminals
        /// </summary>
        [DataMember]public Int32 MembersInd { get; set; }
        /// <summary>
        /// Variant letter identification
        /// </summary>
        [DataMember]public string NextPriceLevelID { get; set; }
        /// <summary>
        /// Prices are available to non-members only from check-in terminals
        /// </summary>
        [DataMember]public Int32 NonMembersInd { get; set; }
        /// <summary>
        /// GlobalID
        /// </summary>
        [DataMember]public Guid rowguid { get; set; }
        /// <summary>
        /// Force booking forms to use Integrated Terminal for payment
        /// </summary>
        [DataMember]
        public Int32 ForceBookingPaymentInd { get; set; }
        /// <summary>
        /// Add a reference for the smart card. (Not to be used for Members)
        /// </summary>
        [DataMember]
        public String SmartCardReference { get; set; }
        /// <summary>
        /// Prices are available to non-members only from connect terminals
        /// </summary>
        [DataMember]
        public Int32 ConnectNonMembersInd { get; set; }
        /// <summary>
        /// Force non members to be taken to connect terminal to pay
        /// </summary>
        [DataMember]
        public Int32 ForcePaymentViaConnectInd { get; set; }
        /// <summary>
        /// Prices are available to non-members only from kiosks
        /// </summary>
        [DataMember]
        public Int32 KioskNonMembersInd { get; set; }
        /// <summary>
        /// Back Color
        /// </summary>
        [DataMember]
        public String BackColor { get; set; }
        /// <summary>
        /// Fore Color
        /// </summary>
        [DataMember]
        public string ForeColor { get; set; }

        /// <summary>
        /// Creates a separate instance just to load data; the fields on this instance are not used.
        /// </summary>
        public List<PriceLevelsInfo> GetAllArchivablePriceLevels()
        {
            var b = new PriceLevels();
            return b.GetAllArchivablePriceLevels();
        }
 
    }


}
