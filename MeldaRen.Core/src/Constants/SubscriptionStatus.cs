using System;

namespace MeldaRen.Core.Constants
{
    /// <summary>
    /// A [Flags] enum: every member except Unspecified is a distinct power of two, so several
    /// statuses can be combined with | and tested with HasFlag or &amp;. A new member needs the
    /// next unused power of two (4096); a non-power value would overlap existing bits.
    /// </summary>
    [Flags]
    public enum SubscriptionStatus
    {
        /// <summary>
        /// Zero means no flag is set. HasFlag(Unspecified) is always true, so test for this value
        /// with == 0 instead.
        /// </summary>
        Unspecified = 0,
        Paid_To_Date = 1,
        In_Arrears = 2,
        /// <summary>
        /// owner of subscription (may not be member)
        /// </summary>
        Nothing_Due = 4,
        /// <summary>
        /// non-owning member
        /// </summary>
        Nothing_Due_Yet = 8,
        No_Invoices = 16,
        Primary_Pays = 32,
        Primarys_Subscription = 64,
        /// <summary>
        /// Contact Pays
        /// </summary>
        Corporate_Contact_Pays = 128,
        /// <summary>
        /// The contacts subscription has been marked as "ContactPays"
        /// </summary>
        Corporate_Contacts_Subscription = 256,
        /// <summary>
        /// non-owning holder of valid subscription 
        /// </summary>
        Used = 512,
        /// <summary>
        /// Occurs when a vending transaction would otherwise be allowed and the subscription has expired 
        /// </summary>
        Expired = 1024,
        /// <summary>
        /// Occurs when a vending transaction and the subscription has not yet started
        /// </summary>
        Not_Yet_Started = 2048,
        /// <summary>
        /// A usage subscription whose renewal was cancelled and whose usage is all used up.
        /// </summary>
        Both_CancelRenewal_Usage_Completed = 4096
    }
}
