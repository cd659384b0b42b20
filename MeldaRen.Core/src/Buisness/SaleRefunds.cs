using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using MeldaRen.Core.Data;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Properties;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{   
    /// <summary>
    /// Business class for sale refund. This class is the interface to the service calls whith
    /// its functions for clients to use
    /// </summary>
    public class SaleRefunds: ISaleRefunds, IBaseDataObject
    {
        /// <summary>
        /// Connection settings stay null when the default constructor is used, which makes the data
        /// layer use its default connection.
        /// </summary>
        string _dbName;
        string _serverName;
        string _userId;
        string _password;
        bool _useTrustedSecurity;
        string _applicationName;

        /// <summary>
        /// Default constructor
        /// </summary>
        public SaleRefunds()
        {
        }

        /// <summary>
        /// Constructor with server parameters
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="useTrustedSecurity"></param>
        public SaleRefunds(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Built lazily by GetSaleRefundsData and then reused for the life of this object.
        /// </summary>
        ISaleRefundsData _SalesRefundData;

        /// <summary>
        /// Property for the database name. Intended for testing purposes.
        /// </summary>
        public string DbName
        {
            get { return _dbName; }
        }

        /// <summary>
        /// Property for the server instance name. Intended for testing purposes.
        /// </summary>
        public string ServerName
        {
            get { return _serverName; }
        }

        /// <summary>
        /// For internal use only
        /// </summary>
        /// <returns></returns>
        internal ISaleRefundsData GetSaleRefundsData()
        {
            // The data object is created once and cached, so settings given to the constructor are
            // read only on first use.
            if (_SalesRefundData == null)
            {
                // With no server name, the data object is built with its own default connection;
                // any server name, even empty, selects the explicit credentials instead.
                if (_serverName == null)
                    _SalesRefundData = new MeldaRen.Core.Data.SaleRefunds();
                else
                    _SalesRefundData = new MeldaRen.Core.Data.SaleRefunds(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
            }
            return _SalesRefundData;
        }

        /// <summary>
        /// Refunds the specified sales receipt.
        /// </summary>
        /// <param name="salesReceiptId">The sales receipt id.</param>
        /// <param name="saleDetails">The sale items to be refunded.</param>
        /// <param name="paymentMethodId">The payment method id for the refund (Cash, Diners etc).</param>
        /// <param name="pcId">The p c id.</param>
        /// <param name="locationInd">The location ind.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="userId">The user id.</param>
        /// <param name="siteId">The site id.</param>
        /// <param name="isDishonoured">If this is a dishonour refund, leave this flag as false.</param>
        /// <param name="cancellationComments">Comments for the cancellation.</param>
        /// <param name="noChargeInd"></param>
        /// <param name="memberId">The member id for the account charge.</param>
        /// <param name="priceLevelId">The price level id for the account.</param>
        /// <param name="bookingIds">Booking Refs</param>
        /// <param name="cancelledFromDate">The cancelled from date.</param>
        /// <returns></returns>
        public SaleRefundSummary RefundSales(int salesReceiptId, List<SaleRefundDetail> saleDetails, string paymentMethodId,
            int pcId, int locationInd, string userName, string userId, string siteId, bool isDishonoured, string cancellationComments = null, 
            bool noChargeInd = false, int memberId = 0, string priceLevelId = null, string bookingIds= null, DateTime? cancelledFromDate = null,
            int reasonCodeId = 0, int subscriptionRef = 0)
        {
            // Parameters pass through unchanged; any checking of the refund happens in the data
            // layer.
            ISaleRefundsData SalesRefunds = this.GetSaleRefundsData();
           

            //Do the Refund
            SaleRefundSummary results =  SalesRefunds.RefundSales(salesReceiptId, saleDetails, paymentMethodId, pcId, locationInd,
                userName, userId, siteId, isDishonoured, cancellationComments, noChargeInd, memberId, priceLevelId, bookingIds, 
                cancelledFromDate, reasonCodeId,subscriptionRef);

            return results;

        }

        /// <summary>
        /// Returns a list of reason codes for the type of refund chosen.
        /// </summary>
        /// <param name="reasonCodeType"></param>
        /// <returns></returns>
        public List<ReasonCode> GetAllRefundCode(string reasonCodeType)
        {
            ISaleRefundsData SalesRefunds = this.GetSaleRefundsData();
            // Filtering by reasonCodeType is left to the data layer; nothing here checks the value
            // first.
            return SalesRefunds.GetAllRefundCode(reasonCodeType);
        }
    }
}
