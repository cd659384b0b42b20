/*
 * Two serializable settings holders: a waiting-list on/off flag, and a parental-consent flag
 * paired with an age limit that may be null.
 */
using System;
using System.Xml.Serialization;

namespace MeldaRen.Core.LoyaltyLink.Configuration
{
    [Serializable]
    public class WaitingLists
    {
        public bool Enabled { get; set; }
    }

    [Serializable]
    public class ParentalConcent
    {
        public bool ParentalConsentRequirementActivated { get; set; }
        public int? MaxAgeRequiringConsent { get; set; }
    }
}
