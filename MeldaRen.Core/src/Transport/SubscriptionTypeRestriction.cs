/*
 * Links a subscription type to a group with a description and an int restriction indicator.
 */
namespace MeldaRen.Core.Transport
{
    public class SubscriptionTypeRestriction
    {
        public string SubTypeId { get; set; }
        public string SubscriptionTypeGroupId { get; set; }
        public string Description { get; set; }
        public int RestrictionInd { get; set; }
    }
}
