/*
 * Holds two small enums for account configuration state and account kind, each numbered from zero.
 */
namespace MeldaRen.Core.HelperClasses.Enums
{
    public enum AccountStatus
    {
        NotConfigured,
        Configured
    }

    public enum AccountTypeEnum
    {
        Standard,
        Cashless,
        Invoicing
    }
}
