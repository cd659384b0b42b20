/*
 * Describes a promotion code for a subscription type: its validity window, usage limits, active
 * flag and assigned discounts. Nothing here checks the dates or lowers the remaining usages.
 */
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class Promotion
    {
        public int ID { get; set; }

        public string Code { get; set; }

        public string SubTypeId { get; set; }

        public DateTime ValidFrom { get; set; }

        public DateTime ValidTo { get; set; }

        public int MaxUsages { get; set; }

        public int UsagesRemaining { get; set; }

        public bool Active { get; set; }

        public List<SubscriptionTypesDiscount> DiscountsAssigned { get; set; }
    }
}
