/*
 * Declares a subscription with its reference, dates, payment method, status, instalments,
 * remaining usages and type. It adds amount totals and renewal and payment operations.
 */
using MeldaRen.Core.Constants;
using System;
namespace MeldaRen.Core.Interfaces
{
    public  interface ISubscription
    {
        string SubscriptionReference { get; set; }
        string Description { get; set; }
        DateTime OriginalStartDate { get; set; }
        DateTime StartDate { get; set; }
        DateTime EndDate { get; set; }
        string PaymentMethod { get; set; }
        SubscriptionStatus SubscriptionStatus { get; set; }
        int Instalments { get; set; }
        int RemainingUsages { get; set; }
        /// <summary>
        /// The three amount properties are get-only, so they can be read but not set through this
        /// interface.
        /// </summary>
        decimal AmountPaid { get; }
        decimal AmountOwingToDate { get; }
        decimal TotalAmountOwing { get; }
        ISubscriptionType SubscriptionType { get; set; }
        bool CanRenew();
        bool Unpaid();
        bool Pay();
        bool Renew();
    }
}
