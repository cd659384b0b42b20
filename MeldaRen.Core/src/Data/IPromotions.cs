/*
 * Declares subscription promotion handling. It covers validating promotion codes for a
 * subscription type, applying a discount to subscription parameters, recording usage and usage
 * values, saving and deleting promotion locks, and tidying up by sales invoice ids.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    public interface IPromotions
        : IBaseDataObject
    {        
        SubscriptionTypesDiscount ValidateSubTypePromotionCode(string subTypeId, string promoCode, bool checkUsages = true, string appId = null, DateTime? subStartDate = null);
        /// <summary>
        /// Overload that also passes the promotion id back through out. checkUsages defaults to
        /// true here but to false in IsValidPromoCode.
        /// </summary>
        SubscriptionTypesDiscount ValidateSubTypePromotionCode(string subTypeId, string promoCode, out int promoId, bool checkUsages = true, string appId = null, DateTime? subStartDate = null);
        void SaveSubPromotionUsage(SubscriptionPromotionUsage usage);        
        /// <summary>
        /// decimalPlaces defaults to 2 and useRealCutOff to false.
        /// </summary>
        SubscriptionDetailsResult AssignDiscountToSub(SubscriptionDetailsParameters subParameters, SubscriptionTypesDiscount discount, bool IsSubscriptionViewOrRenewSelected, int decimalPlaces = 2, bool useRealCutOff = false);

        Promotion GetPromotionBySubtypeId(string subTypeId, string promoCode, bool checkUsages = true, string appId = null, DateTime? validOnDate = null);
        /// <summary>
        /// Same parameters as GetPromotionBySubtypeId, except the optional date is named
        /// subStartDate rather than validOnDate.
        /// </summary>
        Promotion GetPromotionBySubtypeIdWithDiscounts(string subTypeId, string promoCode, bool checkUsages = true, string appId = null, DateTime? subStartDate = null);
        bool IsValidPromoCode(string subTypeId, string promoCode, bool checkUsages = false);

        /// <summary>
        /// SavePromotionLock returns an int, and DeletePromotionLock takes the same lock object
        /// type.
        /// </summary>
        int SavePromotionLock(SubscriptionPromotionLock promoLock);
        void DeletePromotionLock(SubscriptionPromotionLock promoLock);

        void UpdateUsageValue(string subTypeId, string promoCode);

        /// <summary>
        /// Takes a list of sales invoice ids and returns a bool. GetPromotionBySalesInvoiceId works
        /// on one invoice id.
        /// </summary>
        bool TidyUpPromotionOnPaid(List<int> salesInvoiceIds);
        PromotionWithInvoice GetPromotionBySalesInvoiceId(int salesInvoiceId);
    }
}
