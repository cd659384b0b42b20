/*
 * Fills this list with fixed groups of entry point infringement types, one group per calling
 * context: booking, site check, login, the ignore flag and subscription sales. Each setter passes
 * its group to the inherited AddItems, so the list holds whatever the chosen setters added. The
 * groups overlap: site check is the booking group plus InvalidEntryTime, and the ignore-flag group
 * is the booking group without NoEntryPointSubscription. Login lists only entry time and the two
 * message types, and only subscription sales includes NoCurrentEntryPointSubscription.
 */
using MeldaRen.Core.Constants;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    public class InfringementIgnores : ListWithExtras<EntrypointInfringementType>
    {
        public void SetIgnoreListForBooking()
        {
            AddItems(EntrypointInfringementType.NoEntryPointSubscription,
                     EntrypointInfringementType.OfficeMessages,
                     EntrypointInfringementType.PrimaryLinkUnpaidSales,
                     EntrypointInfringementType.ReceptionMessages,
                     EntrypointInfringementType.StatusRestriction,
                     EntrypointInfringementType.UnpaidSales);
        }

        public void SetIgnoreListForSiteCheck()
        {
            AddItems(EntrypointInfringementType.InvalidEntryTime,
                     EntrypointInfringementType.NoEntryPointSubscription,
                     EntrypointInfringementType.OfficeMessages,
                     EntrypointInfringementType.PrimaryLinkUnpaidSales,
                     EntrypointInfringementType.ReceptionMessages,
                     EntrypointInfringementType.StatusRestriction,
                     EntrypointInfringementType.UnpaidSales);
        }

        public void SetIgnoreListForLogin()
        {
            AddItems(EntrypointInfringementType.InvalidEntryTime,
                     EntrypointInfringementType.OfficeMessages,
                     EntrypointInfringementType.ReceptionMessages);
        }

        public void SetIgnoreListForIgnoreFlag()
        {
            AddItems(EntrypointInfringementType.OfficeMessages,
                     EntrypointInfringementType.PrimaryLinkUnpaidSales,
                     EntrypointInfringementType.ReceptionMessages,
                     EntrypointInfringementType.StatusRestriction,
                     EntrypointInfringementType.UnpaidSales);
        }

        /// <summary>
        /// Limited to the entry time and the two subscription types, so the message, unpaid-sales
        /// and status infringement types are not in this group.
        /// </summary>
        public void SetIgnoreListForSubscriptionSales()
        {
            AddItems(EntrypointInfringementType.InvalidEntryTime,
                     EntrypointInfringementType.NoCurrentEntryPointSubscription,
                     EntrypointInfringementType.NoEntryPointSubscription);
        }
    }
}
