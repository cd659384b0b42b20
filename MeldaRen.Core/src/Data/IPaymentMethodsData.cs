using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using System.Collections.Generic;
using System.Data;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Represents the data access layer for the payment methods data
    /// </summary>
    public interface IPaymentMethodsData : IBaseDataObject
    {
        /// <summary>
        /// When siteID is null, the result is not narrowed to one site.
        /// </summary>
        DataTable GetPaymentMethodsForEpos(string siteID = null);
        DataTable GetPaymentMethodsWithDenomination();
        /// <summary>
        /// Returns a table of results for the ids it is given.
        /// </summary>
        DataTable ValidatePaymentMethodsIds(string[] paymentMethodIds);
        List<PaymentMethod> GetPaymentMethodsWithDetails();
    }
}
