using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRen.Core.Transport.QueryObjects;
using MeldaRen.Core.Data;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Sale refund contract on the base data-object contract.
    /// </summary>
    public interface ISaleRefunds : IBaseDataObject
    {
        /// <summary>
        /// This method handles Sale Refund from POS Module
        /// </summary>
        /// <param name="salesReceiptId">Sales Receipt ID - It is the Inv_Key column of the SalesInvoice Table</param>
        /// <param name="saleDetails">List of SaleRefundDetail objects containing the sales receipt information</param>
        /// <param name="paymentMethodId">Payment Method ID - Cash</param>
        /// <param name="pcId">PC ID</param>
        /// <param name="locationInd">Location Indicator - Retail/Terminal</param>
        /// <param name="userName">User Name</param>
        /// <param name="userId">User Id</param>
        /// <param name="siteId">Master Site ID - For Terminal Sales</param>
        /// <param name="isDishonoured">Indicates whether the Sales is been refunded due to Dishonoured Invoices</param>
        /// <param name="cancellationComments">The reason based on which the sale has been refunded</param>
        /// <param name="noChargeInd">settles the status as Paid direct to receipt</param>
        /// <param name="memberId">Member ID</param>
        /// <param name="priceLevelId">Price Level ID</param>
        /// <param name="bookingIds">Snap Booking Ids Separated by Comma</param>
        /// <param name="cancelledFromDate">Actual Refunded Date</param>
        /// <param name="reasonCodeId">Reason Code ID</param>
        /// <returns>SaleRefundSummary object containing the details of the refund</returns>
        SaleRefundSummary RefundSales(int
                                        salesReceiptId,
                                        List<SaleRefundDetail> saleDetails,
                                        string paymentMethodId,
                                        int pcId,
                                        int locationInd,
                                        string userName,
                                        string userId,
                                        string siteId,
                                        bool isDishonoured,
                                        string cancellationComments = null,
                                        bool noChargeInd = false,
                                        int memberId = 0,
                                        string priceLevelId = null,
                                        string bookingIds = null,
                                        DateTime? cancelledFromDate = null,
                                        int reasonCodeId = 0,
                                        int subscriptionRef = 0
                            );

        /// <summary>
        /// Returns the reason codes of the given type, for use as reasonCodeId in RefundSales.
        /// </summary>
        List<MeldaRen.Core.Transport.ResultObjects.ReasonCode> GetAllRefundCode(string reasonCodeType);

    }
}
