/*
 * Groups the entry response settings that several entry points can share: responses to
 * infringements, unpaid invoices, messages, subscription, site and product restrictions, plus
 * display flags, duplicate swipe rules, booking grace periods and which entry points use the
 * profile.
 */
namespace MeldaRen.Core.Transport
{
    using System.Collections.Generic;
    using MeldaRen.Core.Constants;

    public class EntryPointProfile
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public bool IgnoreInfringements { get; set; }
        public EntrypointResponse UnpaidSalesInvoicesInd { get; set; }
        public EntrypointResponse PrimaryLinkUnpaidSalesInvoicesInd { get; set; }
        public EntrypointResponse MessagesInd { get; set; }
        public EntrypointResponse MessagesOfficeInd { get; set; }
        /// <summary>
        /// Several names differ from the matching EntryPointDetails properties
        /// (RestrictedSubscriptionsInd against RestrictedSubscriptionInd, BookingsSwipeGracePeriod
        /// against BookingSwipeGracePeriod), so copying between the two cannot rely on matching
        /// names.
        /// </summary>
        public EntrypointResponse RestrictedSubscriptionsInd { get; set; }
        public EntrypointResponse ExpiredSubscriptionsInd { get; set; }
        public EntrypointResponse NoSubscriptionsInd { get; set; }
        public EntrypointResponse InvalidEntryTimeInd { get; set; }
        public EntrypointResponse RestrictedSitesInd { get; set; }
        public EntrypointResponse RestrictedProductInd { get; set; }
        public bool RecordAttendanceInd { get; set; }
        public bool ExitPointInd { get; set; }
        public bool DisplayReceptionInd { get; set; }
        public bool DisplayPOSInd { get; set; }
        public int DuplicateSwipeDuration { get; set; }
        public int DuplicateSwipeScope { get; set; }
        public int BookingsSwipeGracePeriod { get; set; }
        public int BookingsExitSwipeGracePeriod { get; set; }

        /// <summary>
        /// EntryPointIds is one string while EntryPoints is a list, and nothing here keeps the two
        /// in step.
        /// </summary>
        public string EntryPointIds { get; set; }

        public List<string> EntryPoints { get; set; }
        public bool OpenDoorsForDuplicateSwipes { get; set; }
        public bool ApplyToAllCardIDs { get; set; }
    }
}
