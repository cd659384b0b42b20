/*
 * Declares one pricing calculation for a subscription from its start date, default price level and
 * start days, price level and site; extras default to charging on FirstDD.
 */
using System;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.HelperClasses
{
    public interface IDetailedSubscription
    {
        SubscriptionPricing GetSubscriptionPricingInformation(SubscriptionDetailsResult sub, DateTime start, string defaultPriceLevel, int defaultStartDays, string priceLevelId, string siteId, string defaultConcessionMessage = null, ChargeSubscriptionExtrasOn chargeProRataOn = ChargeSubscriptionExtrasOn.FirstDD);
    }
}
