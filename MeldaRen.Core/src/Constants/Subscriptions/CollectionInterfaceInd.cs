namespace MeldaRen.Core.Constants.Subscriptions
{
    /// <summary>
    /// Implicit values from Manual (0) to EFT (9); only append new members.
    /// </summary>
    public enum CollectionInterfaceInd
    {
        Manual,

        Direct_Debit,

        Credit_Card,

        External,

        Smart_Card,

        Cashless_Account,

        Loyalty_Points,

        Online_Authorisation,

        Invoicing_Account,

        EFT,

        /// <summary>
        /// Paid in the normal way, not collected by an interface: the same as Manual.
        /// </summary>
        Normal = Manual,
    }
}
