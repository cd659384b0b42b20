/*
 * Bundles the inputs for adding a subscription into one object whose values are set by the
 * constructor. Only MemConfigs has a public setter, so it is the one value a caller can replace
 * after construction.
 */
using System;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Transport
{
    public class AddSubscriptionParameters
    {
        /// <summary>
        /// Callers that omit the optional arguments get locationInd 3, pcId 11000, no basket sales,
        /// null configs and site, and an email status of Never. Each argument is stored as passed,
        /// with no null or range checks.
        /// </summary>
        public AddSubscriptionParameters(
            SubscriptionParameters subscription,
            DateTime? earliestEndDate,
            DateTime? renewalStopDate,
            bool? primaryPays,
            string overridePaymentMethod,
            int locationInd = 3,
            int pcId = 11000,
            bool addSalesToBasket = false,
            MembershipConfigs memConfigs = null,
            string saleRaisedSiteId = null,
            Constants.Subscriptions.NewMembershipEmailSentStatus newMembershipEmailSent = Constants.Subscriptions.NewMembershipEmailSentStatus.Never)
        {
            Subscription = subscription;
            EarliestEndDate = earliestEndDate;
            RenewalStopDate = renewalStopDate;
            PrimaryPays = primaryPays;
            OverridePaymentMethod = overridePaymentMethod;
            LocationInd = locationInd;
            PcId = pcId;
            AddSalesToBasket = addSalesToBasket;
            MemConfigs = memConfigs;
            SaleRaisedSiteId = saleRaisedSiteId;
            NewMembershipEmailSent = newMembershipEmailSent;
        }

        public SubscriptionParameters Subscription { get; private set; }
        public DateTime? EarliestEndDate { get; private set; }
        public DateTime? RenewalStopDate { get; private set; }
        public bool? PrimaryPays { get; private set; }
        public string OverridePaymentMethod { get; private set; }
        public int LocationInd { get; private set; }
        public int PcId { get; private set; }
        public bool AddSalesToBasket { get; private set; }
        /// <summary>
        /// Unlike the other properties, this setter is public, so configs may be attached or
        /// swapped after the object is built.
        /// </summary>
        public MembershipConfigs MemConfigs { get; set; }
        public string SaleRaisedSiteId { get; private set; }
        public Constants.Subscriptions.NewMembershipEmailSentStatus NewMembershipEmailSent { get; private set; }
    }
}
