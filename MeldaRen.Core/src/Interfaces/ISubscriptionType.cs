/*
 * Declares a subscription type with payment method, instalments, duration and price. It builds one
 * member's subscription for a site and start date, taking memberId as a string.
 */
using System;
namespace MeldaRen.Core.Interfaces
{
    public   interface ISubscriptionType
    {
        string SubscriptionTypeId { get; set; }
        string Description { get; set; }
        string PayementMethod { get; set; }
        int Instalments { get; set; }
        int Duratioin { get; set; }
        decimal Price { get; set; }

        ISubscription GetSubscriptionDetailsForMember(string siteId, DateTime startDate, string memberId);
    }
}
