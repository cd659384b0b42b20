/*
 * Holds one web payment line in memory and moves it between the business layer and the data layer.
 * Reset first puts defaults in place, then Setdetails fills the fields from a WebPaymentDetails
 * transport object. GetDetails copies the fields back out when Insert writes the line through
 * MeldaRen.Core.Data.WebPayments. The constructor that takes includeProducts can also load the
 * invoice's product lines through SaleInvoice; otherwise InvoiceProducts stays an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Data;


using ConstSaleInv = MeldaRen.Core.Constants.SaleInvoice;
using System.Data.SqlClient;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Buisness
{
    public class WebPayment : BaseBusinessObject
    {
        #region Variables
        private Int32 _salesInvoiceID;
        private Decimal _cost;
        private Int32 _bookingID;
        private Int32 _bookingRef;
        private String _description;
        private String _siteID;
        private DateTime _startDateTime;
        private String _sessionID;
        private List<SaleInvoiceProduct> _invoiceProducts;
        private Int32 _paymentInd;
        private Int32? _forMemberID;
        #endregion

        #region Properties
        /// <summary>
        /// Setdetails fills this from the details object, but GetDetails does not copy it back, so
        /// Insert does not send it.
        /// </summary>
        public int? ForMemberID
        {
            get { return _forMemberID; }
            set { _forMemberID = value; }
        }
        public int SalesInvoiceID
        {
            get { return _salesInvoiceID; }
            set { _salesInvoiceID = value; }
        }
        public decimal Cost
        {
            get { return _cost; }
            set { _cost = value; }
        }
        public int BookingID
        {
            get { return _bookingID; }
            set { _bookingID = value; }
        }
        public int BookingRef
        {
            get { return _bookingRef; }
            set { _bookingRef = value; }
        }
        public String Description
        {
            get { return _description; }
            set { _description = value; }
        }
        public String SiteID
        {
            get { return _siteID; }
            set { _siteID = value; }
        }
        public DateTime StartDateTime
        {
            get { return _startDateTime; }
            set { _startDateTime = value; }
        }
        public int MemberID
        { get; set; }
        public int PaymentInd
        {
            get { return _paymentInd; }
            set { _paymentInd = value; }
        }
        public String SessionID
        {
            get { return _sessionID; }
            set { _sessionID = value; }
        }
        public List<SaleInvoiceProduct> InvoiceProducts
        {
            get { return _invoiceProducts; }
            set { _invoiceProducts = value; }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public WebPayment()
        {
            // Reset gives the backing fields known defaults and marks the object DataState.Empty.
            Reset();
        }

        /// <summary>
        /// ALlows for parsing in the details of a payment
        /// </summary>
        /// <param name="details"></param>
        public WebPayment(WebPaymentDetails details)
        {
            // Reset must run first so that InvoiceProducts is an empty list rather than null,
            // because Setdetails never assigns it. A null details throws NullReferenceException as
            // soon as Setdetails reads from it.
            Reset();
            Setdetails(details);
        }

        /// <summary>
        /// Chaining to the details constructor means Reset and Setdetails have already run; when
        /// includeProducts is true, the empty list from Reset is then replaced.
        /// </summary>
        public WebPayment(WebPaymentDetails details, bool includeProducts)
            : this(details)
        {
            //select products
            if (includeProducts)
            {
                SaleInvoice _salesInvoice = new SaleInvoice();
                // Products are looked up by details.SalesInvoiceID, the same value Setdetails just
                // stored in _salesInvoiceID.
                _invoiceProducts = _salesInvoice.GetInvoiceProducts(details.SalesInvoiceID);
            }
        }

        #region ICRUD methods for webPayment
        /// <summary>
        /// Pushes the details of a payment into the webpayment table
        /// </summary>
        /// <returns></returns>
        public Boolean Insert()
        {
            MeldaRen.Core.Data.WebPayments _dataWebPayment = new MeldaRen.Core.Data.WebPayments();
            // Returns whatever InsertWebPayment reports, and the data layer receives the snapshot
            // GetDetails builds at this moment.
            if (!_dataWebPayment.InsertWebPayment(GetDetails()))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Resets this webpayment and resets what's in this webpayment
        /// </summary>
        /// <returns></returns>
        public void Reset()
        {
            // StartDateTime, SessionID, MemberID and ForMemberID are not touched here, so they
            // keep any earlier values.
            _salesInvoiceID = 0;
            _cost = 0;
            _bookingID = 0;
            _bookingRef = 0;
            _description = String.Empty;
            _siteID = String.Empty;
            _invoiceProducts = new List<SaleInvoiceProduct>();
            _paymentInd = 0;
            _dataState = DataState.Empty;
        }
        #endregion

        #region Set and Get Details
        /// <summary>
        /// Takes values from a web payment detail and places them into the fields
        /// </summary>
        /// <param name="details"></param>
        private void Setdetails(WebPaymentDetails details)
        {
            _salesInvoiceID = details.SalesInvoiceID;
            _cost = details.Cost;
            _bookingID = details.BookingID;
            _bookingRef = details.BookingRef;
            MemberID = details.MemberID;
            _description = details.Description;
            _siteID = details.SiteID;
            _startDateTime = details.StartDateTime;
            _paymentInd = details.PaymentInd;
            _forMemberID = details.ForMemberID;
            _sessionID = details.SessionID;
            // The data state is taken from the details and replaces the Empty state that Reset
            // set.
            _dataState = details.DataState;
        }

        /// <summary>
        /// Returns the webpaymentdetails of this webpayment
        /// </summary>
        /// <returns></returns>
        private WebPaymentDetails GetDetails()
        {
            // ForMemberID, DataState and InvoiceProducts are not copied, so a round trip through
            // Setdetails and GetDetails drops them.
            WebPaymentDetails _details = new WebPaymentDetails();
            _details.SalesInvoiceID = _salesInvoiceID;
            _details.Cost = _cost;
            _details.BookingID = _bookingID;
            _details.BookingRef = _bookingRef;
            _details.Description = _description;
            _details.SiteID = _siteID;
            _details.StartDateTime = _startDateTime;
            _details.MemberID = MemberID;
            _details.SessionID = SessionID;
            _details.PaymentInd = PaymentInd;
            return _details;
        }
        #endregion
    }
}
