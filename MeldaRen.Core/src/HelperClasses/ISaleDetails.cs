using System;
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Transport.QueryObjects;
using PaymentAmount = MeldaRen.Core.Transport.QueryObjects.PaymentAmount;


namespace MeldaRen.Core.HelperClasses
{
    /// <summary>
    /// Writes sales invoices and splits payments across them.
    /// </summary>
    public interface ISaleDetails
    {
        /// <summary>
        /// Inserts the invoice header and its product lines together and returns an int result;
        /// locationInd defaults to 3 and accountTypeInd to 0.
        /// </summary>
        int InsertSalesInvoiceAndSalesInvoiceProducts(SaleDetails.SoldProduct[] soldProducts, int memberId, int pcId, string saleRaisedSiteId,
                                                          string saleDueSiteId, decimal totalPrice, string reference, DateTime saleTime, string userId,
                                                          string paymentMethodId, string thirdPartySystemName, int locationInd = 3,
                                                          int accountTypeInd = 0, bool addToBasket = false, decimal? oldPrice = null,
                                                          int? saleLinkId = null, int? payingMemberId = null);

        /// <summary>
        /// Spreads the given payment amounts over the listed invoices for one member.
        /// </summary>
        List<SplittedPaymentAmount> SplitInvoices(List<int> salesInvoiceId, int memberId,
                                                  List<PaymentAmount> paymentAmounts);

        /// <summary>
        /// Same split as the overload above; updateWebPayments chooses whether web payment records
        /// are updated as well.
        /// </summary>
        List<SplittedPaymentAmount> SplitInvoices(List<int> salesInvoiceId, int memberId,
                                                  List<PaymentAmount> paymentAmounts, bool updateWebPayments);

        /// <summary>
        /// Adjusts the invoice / sales receipt after moveing the booking.
        /// </summary>
        /// <param name="invoiceId">The invoice id.</param>
        /// <param name="newInvoiceId">The new invoice id.</param>
        /// <param name="addItemInBasket">if set to <c>true</c> [add item in basket].</param>
        /// <returns>
        ///  Returns true if the sales invoice/receiptis adjusted properly.
        /// </returns>
        Boolean AdjustInvoiceAfterMovePaidBoooking(int invoiceId, int newInvoiceId, Boolean addItemInBasket);
    }
}
