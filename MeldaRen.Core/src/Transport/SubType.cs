/*
 * Describes a subtype for data-member serialisation: names in two languages, usage units, duration
 * and renewal periods, price level and status, age and subtype restrictions, concession text,
 * cancellation notice and new-membership email settings. It only holds values; nothing here
 * validates or links them.
 */
namespace MeldaRen.Core.Transport
{
    using System.Runtime.Serialization;

    public class SubType
    {
        [DataMember]
        public string ID { get; set; }


        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string SecondLanguageDescription { get; set; }

        /// <summary>
        /// Most numeric settings are nullable, so null (not set) stays distinct from zero;
        /// ConcessionType is the only non-nullable int.
        /// </summary>
        [DataMember]
        public int? AccumulateUsageInd { get; set; }


        [DataMember]
        public int? Units { get; set; }


        [DataMember]
        public int? UnitType { get; set; }


        [DataMember]
        public string StartupType { get; set; }


        [DataMember]
        public int? LookAheadPeriod { get; set; }


        [DataMember]
		public string WebPromotion { get; set; }


        [DataMember]
        public string WebPromotionSecondLanguage 
        { get; set; 
        }


        [DataMember]
        public string WebComments { get; set; }


        [DataMember]
		public string WebCommnetsSecondLanguage{ get; set; }


        /// <summary>
        /// PriceLevelId and PriceLevel, like StatusId and Status, are separate strings, and nothing
        /// here keeps an id and its text in step.
        /// </summary>
        [DataMember]
		public string PriceLevelId { get; set; }


        [DataMember]
        public string StatusId { get; set; }


        [DataMember]
        public int? EarlistRenewalDuration { get; set; }


        [DataMember]
		public int? GracePeriod { get; set; }


        /// <summary>
        /// Duration pairs with DurationType, as CancellationNoticeDuration pairs with
        /// CancellationNoticeDurationType; the type codes are plain ints with no enum here.
        /// </summary>
        [DataMember]
		public int? Duration { get; set; }


        [DataMember]
		public int? DurationType { get; set; }

        [DataMember]
        public string PriceLevel { get; set; }


        [DataMember]
        public int? NumberOfDays { get; set; }


        [DataMember]
        public string Status { get; set; }

        /// <summary>
        /// Holds several group ids in an array, whereas RestrictedSubTypeId holds a single id;
        /// either may be null.
        /// </summary>
        [DataMember]
        public string[] RestrictedSubGroupIds { get; set; }

        [DataMember]
        public string RestrictedSubTypeId { get; set; }

        /// <summary>
        /// MinimumAge and MaximumAge are independent, and either may be null; no check here keeps
        /// the minimum at or below the maximum.
        /// </summary>
        [DataMember]
        public int? MinimumAge { get; set; }

        [DataMember]
        public int? MaximumAge { get; set; }

        [DataMember]
        public int ConcessionType { get; set; }

        [DataMember]
        public string ConcessionMessage { get; set; }

        [DataMember]
        public string SecondLanguageConcessionMessage { get; set; }

        [DataMember]
        public int? CancellationNoticeDuration { get; set; }

        [DataMember]
        public int? CancellationNoticeDurationType { get; set; }

        [DataMember]
        public int? NewMembershipEmailId { get; set; }

        [DataMember]
        public bool BlockNewMembershipEmail { get; set; }

    }
}
