using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport.ResultObjects
{
    [Serializable]
    [DataContract]
    public class SubscriptionType
    {
        public SubscriptionType()
        {
            // Both are nullable and default to null anyway; a null here means no one-off or
            // pro-rata price applies.
            this.PriceOneOff = null;
            this.PriceProRata = null;
        }

        [DataMember]
        public String SubTypeId { get; set; }
        
        [DataMember]
        public String Description { get; set; }
        
        [DataMember]
        public String SecondLanguageDescription { get; set; }

        [DataMember]
        public Boolean ProRataInd { get; set; }
        
        [DataMember]
        public String WebComments { get; set; }

        [DataMember]
        public Int32 Instalments { get; set; }

        
        /// <summary>
        /// Duration is counted in the unit given by DurationType.
        /// </summary>
        [DataMember]
        public Int32 Duration { get; set; }

        
        [DataMember]
        public Constants.Subscriptions.DurationType DurationType { get; set; }

        
        [DataMember]
        public String PaymentMethodId { get; set; }
        
        [DataMember]
        public String PaymentMethodDescription { get; set; }
        
        /// <summary>
        /// Unlike the prices below, Price is not nullable, so it always carries a value, 0 when
        /// unset.
        /// </summary>
        [DataMember]
        public Decimal Price { get; set; }
        
        [DataMember]
        public Decimal? PriceOneOff { get; set; }
        
        [DataMember]
        public Decimal? PriceProRata { get; set; }
        
        [DataMember]
        public Decimal? PriceTotal { get; set; }

        /// <summary>
        /// Each discounted price has an amount next to it, for example a Price of 30.00 with a 5.00
        /// DiscountPriceAmount gives a DiscountedPrice of 25.00; this class only holds the values
        /// and does not compute them.
        /// </summary>
        [DataMember]
        public Decimal? DiscountPriceAmount { get; set; }
        
        [DataMember]
        public Decimal? DiscountedPrice { get; set; }
        
        /// <summary>
        /// Null means the discount has no stated end date.
        /// </summary>
        [DataMember]
        public DateTime? PriceDiscountedUntil { get; set; }

        [DataMember]
        public Decimal? DiscountPriceOneOffAmount { get; set; }
        
        [DataMember]
        public Decimal? DiscountedPriceOneOff { get; set; }

        /// <summary>
        /// The introductory and first regular prices each come with an "until" date that limits how
        /// long that price applies.
        /// </summary>
        [DataMember]
        public Decimal? IntroductoryPrice { get; set; }
        
        [DataMember]
        public DateTime? IntroductoryPriceUntil { get; set; }

        [DataMember]
        public Decimal? DiscountIntroductoryPriceAmount { get; set; }
        
        [DataMember]
        public Decimal? DiscountedIntroductoryPrice { get; set; }

        [DataMember]
        public Decimal? FirstRegularPrice { get; set; }
        [DataMember]
        public DateTime? FirstRegularPriceUntil { get; set; }
        [DataMember]
        public Decimal? DiscountFirstRegularPriceAmount { get; set; }
        [DataMember]
        public Decimal? DiscountedFirstRegularPrice { get; set; }

        [DataMember]
        public DateTime? NextCollectionDate { get; set; }

        [DataMember]
        public List<SubscriptionTypeGroup> SubscriptionTypeGroups { get; set; }

        [DataMember]
        public List<SubscriptionType.Product> OneOffProducts { get; set; }

        [DataMember]
        public List<SubscriptionType.Product> SubscriptionProducts { get; set; }

        /// <summary>
        /// This property has no DataMember, so the data contract serializer leaves it out;
        /// FixPriceDetails below carries the fixed-price data instead.
        /// </summary>
        public FixPriceDetails SubscriptionFixPriceDetails { get; set; }

        [DataMember]
        public bool? ApplyToLinks { get; set; }

        [DataMember]
        public FixPriceInfo FixPriceDetails { get; set; }

        [DataMember]
        public int? Priority { get; set; }

        /// <summary>
        /// The members from here to the end of the class have no DataMember and are not part of the
        /// data contract.
        /// </summary>
        [DataMember]
        public int? PreventConcurrencyInd { get; set; }
        public bool ApplyToCorporateLink { get; set; }
        public bool RestrictToCorporateLink { get; set; }

        public Constants.Subscriptions.CollectionInterfaceInd CollectionInterface { get; set; }

        public bool AllowDuplicate { get; set; }

        public string SiteGroupId { get; set; }

        public string BackColor { get; set; }

        public string ForeColor { get; set; }

        /// <summary>
        /// Skipped by XML serialization, so the EFT system id never reaches clients in XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public MemberReference.EFTSystemInd EFTSystemID { get; set; }

        public string DiscountPromotionCodeApplied { get; set; }

        public int? NewMembershipEmailId { get; set; }

        public bool BlockNewMembershipEmail { get; set; }

        public Int32? AutoRenewInd { get; set; }

        /// <summary>
        /// Partner class for the Subscription Type Object to use when returning a list of associated services for a subscription type
        /// </summary>
        public class Product
        {
            /// <summary>
            /// Id of the Product
            /// </summary>
            [DataMember]
            public String Id { get; set; }

            /// <summary>
            /// English Product Description
            /// </summary>
            [DataMember]
            public String Description { get; set; }

            /// <summary>
            /// Second Language Product Description
            /// </summary>
            [DataMember]
            public String SecondLanguageDescription { get; set; }

            /// <summary>
            /// The Price of the Product
            /// </summary>
            [DataMember]
            public Decimal Price { get; set; }

            /// <summary>
            /// The Web Comments of the Product
            /// </summary>
            [DataMember]
            public String WebComments { get; set; }
            
            /// <summary>
            /// The Kiosk Comments of the Product
            /// </summary>
            [DataMember]
            public String KioskComments { get; set; }
        }

        /// <summary>
        /// Holds the data for fixed pricing data and some sales channel information
        /// </summary>
        public class FixPriceInfo
        {
            /// <summary>
            /// The price, if fix priced
            /// </summary>
            [DataMember]
            public Decimal FixPrice { get; set; }
            /// <summary>
            /// The date until which the subscription type is fixed priced
            /// </summary>
            [DataMember]
            public DateTime? FixPriceUnit { get; set; }
            /// <summary>
            /// Whether the subscription is fixed forever, save for further updates
            /// </summary>
            [DataMember]
            public Boolean FixIsPerpetual { get; set; }
            /// <summary>
            /// The reason for the fixed currently applied to the subscription type
            /// </summary>
            [DataMember]
            public String FixReason { get; set; }
        }
    }
}
