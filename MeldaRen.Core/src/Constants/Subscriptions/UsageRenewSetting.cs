namespace MeldaRen.Core.Constants.Subscriptions
{
    /// <summary>
    /// Disable (0) is the default; Roll is 1 and Reset is 2.
    /// </summary>
    public enum UsageRenewSetting
    {
        Disable = 0,
        Roll,
        Reset,
        /// <summary>
        /// A usage subscription may only be renewed once all of its usage is used.
        /// </summary>
        AllowRenewalOnlyIfItHasBeenFullyUtilised
    }
}
