/*
 * Holds one-off product subscription discounts alongside a single regular subscription-type
 * discount, as public fields.
 */
using System.Collections.Generic;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    public class CorporateDiscount
    {
        public IEnumerable<ProductSubscriptionTypesDiscount> OneOffDiscounts;

        public Transport.SubscriptionTypesDiscount RegularDiscount;
    }
}
