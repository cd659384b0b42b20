/*
 * Fills this list with restriction types for each calling context through the inherited AddItems.
 * Booking and login add the same four types, site check adds the same minus SubType, and
 * subscription sales adds only default(RestrictionType), the enum's zero value.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    public class RestrictionIgnores : ListWithExtras<RestrictionType>
    {
        public void SetIgnoreListForBooking()
        {
            AddItems(RestrictionType.Permitted_Product,
                     RestrictionType.Permitted_Resource_Product,
                     RestrictionType.Permitted_Site,
                     RestrictionType.SubType);
        }

        public void SetIgnoreListForSiteCheck()
        {
            AddItems(RestrictionType.Permitted_Product,
                     RestrictionType.Permitted_Resource_Product,
                     RestrictionType.Permitted_Site);
        }

        public void SetIgnoreListForLogin()
        {
            AddItems(RestrictionType.Permitted_Product,
                     RestrictionType.Permitted_Resource_Product,
                     RestrictionType.Permitted_Site,
                     RestrictionType.SubType);
        }

        public void SetIgnoreListForSubscriptionSales()
        {
            AddItems(default(RestrictionType));
        }
    }
}
