/*
 * Holds an enum of email template kinds and a static class of template name constants.
 */
namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Values are implicit, so Memberships is 0 and Appointment is 4; inserting a member shifts
    /// every later value.
    /// </summary>
    public enum EmailTemplateType
    {
        Memberships,
        CancelMemberships,
        FreezeMemberships,
        Call,
        Appointment,
    }

    /// <summary>
    /// Each constant's string value is identical to its field name.
    /// </summary>
    public static class EmailTemplateNames
    {
        public const string MembershipDetailsEmail = "MembershipDetailsEmail";
        public const string PINRequestAndBookOnlineEmail = "PINRequestAndBookOnlineEmail";
        public const string RegistrationOnlyEmail = "RegistrationOnlyEmail";
        public const string PaymentDetailsEmail = "PaymentDetailsEmail";
    }
}
