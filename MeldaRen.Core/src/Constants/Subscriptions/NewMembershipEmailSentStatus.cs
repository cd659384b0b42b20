namespace MeldaRen.Core.Constants.Subscriptions
{
    /// <summary>
    /// Implicit values: Never 0, Unsent 1, Sent 2.
    /// </summary>
    public enum NewMembershipEmailSentStatus
    {
        Never,
        Unsent,
        Sent,
        /// <summary>
        /// The email went out: the same as Sent.
        /// </summary>
        Successful = Sent
    }
}
