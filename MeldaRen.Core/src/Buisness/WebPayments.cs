using System;
using System.Collections.Generic;

using MeldaRen.Core.Transport;
using MeldaRen.Core.Data;


using ConstSaleInv = MeldaRen.Core.Constants.SaleInvoice;
using MeldaRen.Core.Constants;
using System.Linq;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// A list of basket lines that all belong to one web session, plus the workflow that settles
    /// them as sales receipts.
    /// </summary>
    public class WebPayments : List<WebPayment>, IWebPaymentService
    {
        /// <summary>
        /// Holds the card processor's authorisation number. It is copied onto every split basket so
        /// each receipt's audit log can show it.
        /// </summary>
        public int OnlineAuthID { get; set; }

        private String _sessionID;
        /// <summary>
        /// Gets the Session ID
        /// </summary>
        public String SessionID
        {
            get { return _sessionID; }
        }
        public int SalesReceiptId { get; set; }

        private String _dbName;
        private String _serverName;
        private String _userId;
        private String _password;
        private Boolean _useTrustedSecurity;
        private String _applicationName;
        private MeldaRen.Core.Data.WebPayments _dataWebPayments;
        /// <summary>
        /// With no connection details, each operation opens the default data-layer connection.
        /// </summary>
        public WebPayments()
        {
        }
        /// <summary>
        /// Constructor that allows the database to be set - for stratified connections
        /// </summary>
        /// <param name="dbName"></param>
        /// <param name="serverName"></param>
        /// <param name="userId"></param>
        /// <param name="password"></param>
        /// <param name="useTrustedSecurity"></param>
        /// <param name="applicationName"></param>
        public WebPayments(string dbName, string serverName, string userId, string password, Boolean useTrustedSecurity, string applicationName)
        {
            // Every later data call reuses this data-layer object. Through it, configuration and
            // event log writes share its connection and transaction.
            _dataWebPayments = new Data.WebPayments(dbName, serverName, userId, password, useTrustedSecurity, applicationName);
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
        }

        /// <summary>
        /// Constructor that allows a sessionID to be set
        /// </summary>
        /// <param name="sessionID"></param>
        public WebPayments(String sessionID)
        {
            _sessionID = sessionID;
        }
        /// <summary>
        /// Passes the caller's data-layer object on, so child baskets keep the same database
        /// connection.
        /// </summary>
        private WebPayments(String sessionID, MeldaRen.Core.Data.WebPayments dataWebPayments)
        {
            _sessionID = sessionID;
            _dataWebPayments = dataWebPayments;
        }

        #region ICRUD Methods
        /// <summary>
        /// Gets a member's web payment and doesn't bother getting anything else (for use in packages where the original sale is retrieved later in the processing)
        /// </summary>
        /// <param name="memberID"></param>
        /// <param name="sessionID"></param>
        /// <returns></returns>
        public WebPayments GetMemberPaymentsOnly(int memberID, string sessionID)
        {
            WebPayments _webPayments = new WebPayments();

            // Uses the shared data-layer object when one was given, otherwise the default
            // connection. Every data call in this class follows this rule.
            Data.WebPayments _dataWebPayment = _dataWebPayments != null ? _dataWebPayments : new MeldaRen.Core.Data.WebPayments();
            foreach (WebPaymentDetails details in _dataWebPayment.GetMemberWebPaymentsOnly(memberID, sessionID))
            {
                _webPayments.Add(new WebPayment(details));
            }
            return _webPayments;
        }

        /// <summary>
        /// Gets all the posible payments for the given web member
        /// </summary>
        /// <param name="memberID">MemberID of who the payments are for</param>
        /// <param name="sessionID">The SessionID to get the web payments from</param>
        /// <returns></returns>
        public WebPayments GetMemberPayments(int memberID, string sessionID)
        {
            return GetMemberPayments(memberID, sessionID, false, false, false, 0);
        }

        /// <summary>
        /// Gets all the posible payments for the given web member
        /// </summary>
        /// <param name="memberID">MemberID of who the payments are for</param>
        /// <param name="sessionID">The SessionID to get the web payments from</param>
        /// <param name="accountType">The account type to get the web payments for</param>
        /// <returns></returns>
        public WebPayments GetMemberPayments(int memberID, string sessionID, int accountType)
        {
            return GetMemberPayments(memberID, sessionID, false, false, false, accountType);
        }

        /// <summary>
        /// Gets all the posible payments for the given web member
        /// </summary>
        /// <param name="memberID">MemberID of who the payments are for</param>
        /// <param name="sessionID">The SessionID to get the web payments from</param>
        /// <returns></returns>
        public WebPayments GetMemberPayments(int memberID, string sessionID, bool includeInvoicingSales = false)
        {
            return GetMemberPayments(memberID, sessionID, false, false, includeInvoicingSales, 0);
        }

        /// <summary>
        /// Gets all the posible payments for the given web member
        /// </summary>
        /// <param name="memberID">MemberID of who the payments are for</param>
        /// <param name="sessionID">The SessionID to get the web payments from</param>
        /// <param name="includeProducts">Whether or not to get product details</param>
        /// <returns></returns>
        public WebPayments GetMemberPayments(int memberID, string sessionID, bool includeProducts, bool onlyUnpaidSales = false)
        {
            return GetMemberPayments(memberID, sessionID, includeProducts, onlyUnpaidSales, false, 0);
        }
        /// <summary>
        /// Gets all the posible payments for the given web member
        /// </summary>
        /// <param name="memberID">MemberID of who the payments are for</param>
        /// <param name="sessionID">The SessionID to get the web payments from</param>
        /// <param name="includeProducts">Whether or not to get product details</param>
        /// <returns></returns>
        public WebPayments GetMemberPayments(int memberID, string sessionID, bool includeProducts, bool onlyUnpaidSales = false, bool includeInvoicingSales = false, int accountType = 0)
        {
            // The result carries the session ID, so ReapplySession and InsertPayments can stamp it
            // on each line.
            WebPayments _webPayments = new WebPayments(sessionID);

            Data.WebPayments _dataWebPayment = _dataWebPayments != null ? _dataWebPayments : new MeldaRen.Core.Data.WebPayments();
            foreach (WebPaymentDetails _details in _dataWebPayment.GetMemberWebPayments(memberID, sessionID, onlyUnpaidSales, includeInvoicingSales, accountType))
            {
                // Each line loads its invoice products when includeProducts is true, which costs
                // one extra query per line.
                _webPayments.Add(new WebPayment(_details, includeProducts));
            }

            return _webPayments;
        }

        public WebPayments GetMemberPaymentsStartingAtDate(int memberID, DateTime payDate, ConstSaleInv.Designation location)
        {
            WebPayments _webPayments = new WebPayments();

            Data.WebPayments _dataWebPayment = _dataWebPayments != null ? _dataWebPayments : new MeldaRen.Core.Data.WebPayments();
            foreach (WebPaymentDetails _details in _dataWebPayment.GetMemberPaymentsStartingAtDate(memberID, payDate, location))
            {
                _webPayments.Add(new WebPayment(_details, true));
            }

            return _webPayments;
        }

        /// <summary>
        /// Changes the session ID of all WebPayments within this instance of WebPayments
        /// </summary>
        public void ReapplySession()
        {
            foreach (WebPayment _webPayment in this)
            {
                _webPayment.SessionID = this.SessionID;
            }
        }

        /// <summary>
        /// Inserts all webpayments of this instance under its sessionID
        /// </summary>
        public Boolean InsertPayments()
        {
            foreach (WebPayment _webPayment in this)
            {
                // Every line is saved under this list's session, whatever it held before.
                _webPayment.SessionID = this.SessionID;
                if (!_webPayment.Insert())
                {
                    // Stops at the first failed insert. Lines inserted before it are not removed.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes the web payments of the specified sessionID from the datasource
        /// </summary>
        /// <param name="sessionID"></param>
        /// <returns></returns>
        public Boolean DeleteWebPayments(string sessionID)
        {
            // An empty session ID would match nothing meaningful, so the call returns false
            // without touching the database.
            if (String.IsNullOrEmpty(sessionID))
                return false;

            Data.WebPayments _dataWebPayment = _dataWebPayments != null ? _dataWebPayments : new MeldaRen.Core.Data.WebPayments();
            return _dataWebPayment.DeleteWebPayments(sessionID);
        }

        public Boolean UpdateWebPayments(string sessionID, WebPaymentInd paymentInd)
        {
            if (String.IsNullOrEmpty(sessionID))
                return false;

            Data.WebPayments _dataWebPayment = _dataWebPayments != null ? _dataWebPayments : new MeldaRen.Core.Data.WebPayments();
            return _dataWebPayment.UpdateWebPayments(sessionID, paymentInd);
        }
        #endregion
        
        public Boolean DeleteWebPayments(int memberID, DateTime payDate, ConstSaleInv.Designation location)
        {
            MeldaRen.Core.Data.WebPayments _dataWebPayments = this._dataWebPayments != null ? this._dataWebPayments : new MeldaRen.Core.Data.WebPayments();

            return _dataWebPayments.DeleteWebPaymentsOnDate(memberID, payDate, location);
        }

        /// <summary>
        /// Processes a web payment. This process will modify salereceiptids, sales, and other related data.
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="memberID"></param>
        /// <param name="sessionID"></param>
        /// <param name="onlineAuthID"></param>
        /// <param name="updateOnly"></param>
        /// <param name="paymentInd"></param>
        /// <param name="webPaymentMethodID"></param>
        /// <param name="webPaymentUserId"></param>
        /// <param name="webPaymentPCID"></param>
        /// <param name="reference"></param>
        /// <param name="message"></param>
        /// <param name="locationInd"></param>
        /// <param name="typeInd"></param>
        /// <param name="linkId"></param>
        /// <param name="includeInvoicingSales"></param>
        /// <param name="accountTypeInd"></param>
        /// <returns>NewSalesReceiptId</returns>
        public int ProcessWebPayment(string siteID, int memberID, string sessionID, string onlineAuthID, bool updateOnly, WebPaymentInd paymentInd,
            string webPaymentMethodID, string webPaymentUserId, int webPaymentPCID, string reference, out string message, 
            int locationInd = 3, int typeInd = 3, int linkId = 0, bool includeInvoicingSales = false, int accountTypeInd = 0, List<int> salesInvoiceIds = null, 
            bool onlyUnpaidSales = false, bool connectPayment = false)
        {
            // Returns -1 on failure. On success it returns the last receipt number that was
            // processed, which is the final key in the split dictionary.
            if (ProcessWebPayments(siteID, memberID, sessionID, onlineAuthID, updateOnly, paymentInd,
                webPaymentMethodID, webPaymentUserId, webPaymentPCID, reference, out message,
                locationInd, typeInd, linkId, includeInvoicingSales, accountTypeInd, salesInvoiceIds, onlyUnpaidSales, connectPayment))
                return SalesReceiptId;
            return -1;
        }

        /// <summary>
        /// Processes a web payment. This process will modify salereceiptids, sales, and other related data. Requires more details to log it properly
        /// </summary>
        /// <param name="siteID"></param>
        /// <param name="memberID"></param>
        /// <param name="sessionID"></param>
        /// <param name="onlineAuthID"></param>
        /// <param name="updateOnly"></param>
        /// <param name="paymentInd"></param>
        /// <param name="webPaymentMethodID"></param>
        /// <param name="webPaymentUserId"></param>
        /// <param name="webPaymentPCID"></param>
        /// <param name="reference"></param>
        /// <param name="message"></param>
        /// <param name="locationInd"></param>
        /// <param name="typeInd"></param>
        /// <param name="linkId"></param>
        /// <param name="includeInvoicingSales"></param>
        /// <param name="accountTypeInd"></param>
        /// <returns>Success</returns>
        public bool ProcessWebPayments(string siteID, int memberID, string sessionID, string onlineAuthID, bool updateOnly, WebPaymentInd paymentInd,
            string webPaymentMethodID, string webPaymentUserId, int webPaymentPCID, string reference, out string message, 
            int locationInd = 3, int typeInd = 3, int linkId = 0, bool includeInvoicingSales = false, int accountTypeInd = 0, List<int> salesInvoiceIds = null, 
            bool onlyUnpaidSales = false, bool connectPayment = false)
        {
            message = String.Empty;
            // This text is appended to every failure message so the log shows which site, member
            // and session failed.
            string _details = String.Format("\nWeb Payment Details...\nSite ID: {0} \nMember ID: {1} \nSession ID: {2} \nPayment Method: {3} \nUser ID: {4} \n", siteID, memberID, sessionID, webPaymentMethodID, webPaymentUserId);
            if (salesInvoiceIds != null)
                _details += "Sales Invoice IDs: " + String.Join(",", salesInvoiceIds.Select(x => x.ToString()).ToArray()) + "\n";

            // The method is checked before anything is read or written, so an unknown method
            // changes nothing.
            if (!VerifyWebPaymentMethod(webPaymentMethodID))
            {
                message = String.Format("Web Payment method does not exist in PaymentMethod table.{0}", _details);
                return false;
            }

            // Member -1 with the session ID loads every line in the session, whoever it belongs
            // to.
            WebPayments _accessToPayments = GetMemberPayments(-1, sessionID, true, onlyUnpaidSales, includeInvoicingSales, accountTypeInd);
            WebPayments _member = new WebPayments(sessionID);
            _member.OnlineAuthID = _accessToPayments.OnlineAuthID;
            // With no invoice filter the whole session is paid. Otherwise only the listed
            // SalesInvoiceIDs are paid, and IDs not in the session are ignored.
            if (salesInvoiceIds == null)
                _member.AddRange(_accessToPayments.Select(p => p).ToList());
            else
                _member.AddRange(_accessToPayments.Where(p => salesInvoiceIds.Contains(p.SalesInvoiceID)).ToList());

            // An empty result means nothing matched. No receipt number is taken in that case.
            if (_member == null || !(_member.Count > 0))
            {
                message = String.Format("Couldn't find member payments for the given session.{0}", _details);
                return false;
            }

            int? _salesReceiptId;
            bool hadStPurchases;
            // Decides whether the basket has cashless top-ups and whether it also has standard
            // purchases. Together these choose how receipts are split.
            bool _isCashlessCredit = MeldaRen.Core.Data.WebPayments.IsCashlessCredit(_member, out hadStPurchases, false, out _salesReceiptId);

            // A value that is not a number keeps the earlier OnlineAuthID and only records the
            // error text in message. Processing still goes on.
            try { _member.OnlineAuthID = Convert.ToInt32(onlineAuthID); }
            catch (Exception _e) { message = String.Format("{0}. {1}", _e.Message, _details); }

            try
            {
                MeldaRen.Core.Data.WebPayments _dataWebPayments = this._dataWebPayments != null ? this._dataWebPayments : new MeldaRen.Core.Data.WebPayments();
                // Configuration reads go through the payment data object, so the receipt counter
                // uses the same connection.
                MeldaRen.Core.Data.SystemConfigurations _dataSystemConfigurations = new MeldaRen.Core.Data.SystemConfigurations(_dataWebPayments);

                SystemConfiguration _sc = new SystemConfiguration(_dataSystemConfigurations);
                // The counter is taken and advanced before the transaction begins. If the payment
                // later rolls back, this number has already been used up.
                int newSalesReceiptID = Convert.ToInt32(_sc.GetNextItemValue("NextSalesReceiptID", siteID, true));
                Dictionary<int, WebPayments> newSalesReceiptIDs = GetNewSalesReceiptIDs(siteID, _member, _sc, hadStPurchases, _isCashlessCredit, newSalesReceiptID,
                    onlyUnpaidSales, includeInvoicingSales, _dataWebPayments, memberID);

                #region Process Web Payment
                MeldaRen.Core.Data.WebPayments _dataWebPayment = this._dataWebPayments != null ? this._dataWebPayments : new MeldaRen.Core.Data.WebPayments();

                //We must cancel everything if the package fails.
                try
                {
                    // Every split receipt is written inside this one transaction, so a failure in
                    // any of them undoes them all.
                    _dataWebPayment.StartTransactionInternal();

                    #region Process payments that are split into multiple self-contained packages
                    foreach (int newSalesID in newSalesReceiptIDs.Keys)
                    {
                        // Set before each call, so after the loop it holds the last receipt
                        // processed.
                        this.SalesReceiptId = newSalesID;
                        if (!_dataWebPayment.ProcessPaymentWithoutTransaction(newSalesReceiptIDs[newSalesID], newSalesID, memberID, 
                                                                            webPaymentUserId, siteID, webPaymentMethodID, 
                                                                            sessionID, paymentInd, 
                                                                            reference, updateOnly, webPaymentPCID, locationInd, typeInd, linkId, accountTypeInd))
                        {
                            // The rollback error is swallowed so that only a plain false goes back
                            // to the caller.
                            _dataWebPayment.RollbackSqlTransactionInternalSquashError();
                            RevertSplitSessions(_dataWebPayment, sessionID, newSalesReceiptIDs);
                            return false;
                        }
                    }
                    #endregion

                    // revert sessionid
                    RevertSplitSessions(_dataWebPayment, sessionID, newSalesReceiptIDs);

                    // The audit entries below are written only after commit, so a rolled-back
                    // payment never leaves a log entry.
                    _dataWebPayment.CommitSqlTransactionInternal();

                    try
                    {
                    foreach (var webPaymentSales in newSalesReceiptIDs)
                    {// EventLog table
                        #region Preset webpayment logging details
                        // These default values describe a status change for an ordinary sale. A
                        // connect payment replaces them with event 600 and empty fields.
                        int eventId = 3;
                        string fieldName = "0";
                        string fieldFrom = "2";
                        string tableName = "Status";
                        string details = (_isCashlessCredit ? "Cashless Product" : "Product Sale");
                        if (connectPayment)
                        {
                            eventId = 600;
                            fieldName = "";
                            fieldFrom = "";
                            tableName = "";
                            details = "";
                        }
                        #endregion

                        WriteLogToPlus2(webPaymentSales.Value, siteID, memberID, webPaymentMethodID, webPaymentUserId, webPaymentPCID,
                            eventId, details, tableName, fieldName, fieldFrom);
                    }
                    }
                    catch (Exception _eLog)
                    {
                        message = String.Format("Payment completed but the event log could not be written\n{0}.{1}", _eLog.Message, _details);
                    }
                }
                catch (Exception _e1)
                {
                    _dataWebPayment.RollbackSqlTransactionInternalSquashError();
                    RevertSplitSessions(_dataWebPayment, sessionID, newSalesReceiptIDs);
                    message = String.Format("Failed to complete the payment\n{0}.{1}", _e1.Message, _details);
                    return false;
                }
                #endregion
            }
            catch (Exception _e) { message = String.Format("Failed to complete webpayments: {0}.{1}", _e.Message, _details); return false; }

            return true;
        }
        
        /// <summary>
        /// Maps each receipt number to the basket it settles. With no cashless top-ups, the whole
        /// basket goes under the single number passed in.
        /// </summary>
        internal Dictionary<int, WebPayments> GetNewSalesReceiptIDs(string siteID, WebPayments memberPayments, SystemConfiguration conf, 
            bool hasStandardCredit, bool isCashlessCredit, int newSalesReceiptID, bool onlyUnpaidSales, bool includeInvoicingSales, 
            MeldaRen.Core.Data.WebPayments dataWebPayments, int memberID)
        {
            Dictionary<int, WebPayments> newSalesReceiptIDs = new Dictionary<int, WebPayments>();
            bool processingCashless = false;

            if (isCashlessCredit)
            {
                // now move cashless proucts topups to different session now
                if (hasStandardCredit || BasketHasCashlessForSomeoneElse(memberPayments, memberID))
                {
                    string oldSessionID = memberPayments.SessionID;
                    // Moves the top-ups into new sessions and returns their IDs. The original
                    // session keeps what was not moved.
                    var topupSessionIds = dataWebPayments.MoveAndSplitCashlessTopups(oldSessionID);

                    //re-get basket for cashless topups base
                    WebPayments topupMemberPayments = GetMemberPayments(-1, oldSessionID, true, onlyUnpaidSales, includeInvoicingSales, 0);
                    topupMemberPayments.OnlineAuthID = memberPayments.OnlineAuthID;

                    // If nothing is left in the original session, no receipt is added for it and
                    // its number passes to the first top-up session.
                    if (topupMemberPayments.Count > 0)
                    {
                        newSalesReceiptIDs.Add(newSalesReceiptID, topupMemberPayments);
                        processingCashless = true;
                    }

                    // go through cashless topups, processing each session
                    if (topupSessionIds != null)
                    {
                        foreach (string sessionId in topupSessionIds)
                        {
                            WebPayments newMemberPayments = GetMemberPayments(-1, sessionId, true, onlyUnpaidSales, includeInvoicingSales, 0);
                            newMemberPayments.OnlineAuthID = memberPayments.OnlineAuthID;

                            //re-generate new sales receiptID for cashless dealio
                            if (processingCashless)
                            {
                                newSalesReceiptID = Convert.ToInt32(conf.GetNextItemValue("NextSalesReceiptID", siteID, true));
                            }
                            newSalesReceiptIDs.Add(newSalesReceiptID, newMemberPayments);
                            processingCashless = true;
                        }
                    }
                }
                else
                {
                    newSalesReceiptIDs.Add(newSalesReceiptID, memberPayments);
                }
            }
            else
            {
                //calm old processing
                newSalesReceiptIDs.Add(newSalesReceiptID, memberPayments);
            }

            return newSalesReceiptIDs;
        }

        /// <summary>
        /// True when any line is a top-up for a member other than the payer. Lines with no
        /// ForMemberID never count.
        /// </summary>
        private bool BasketHasCashlessForSomeoneElse(WebPayments memberPayments, int memberID)
        {
            if (memberPayments != null)
                foreach (var items in memberPayments)
                    if (items.ForMemberID != null && items.ForMemberID.Value != memberID)
                        return true; 

            return false;
        }

        /// <summary>
        /// Lines moved to top-up sessions are given the caller's session ID back. The comparison
        /// ignores case.
        /// </summary>
        private void RevertSplitSessions(MeldaRen.Core.Data.WebPayments dataWebPayment, string sessionID, Dictionary<int, WebPayments> newSalesReceiptIDs)
        {
            foreach (WebPayments split in newSalesReceiptIDs.Values)
                if (sessionID.ToUpper() != split.SessionID.ToUpper())
                    dataWebPayment.RevertSessionId(sessionID, split[0].SessionID);
        }

        private void WriteLogToPlus2(WebPayments memberPayments, string siteID, int memberId, string webPaymentMethodId, string userID, int pcID,
            int eventId, string tableName, string fieldName, string fieldFrom, string fieldTo)
        {
            // Writes one audit entry per invoice line, giving its sale type, the authorisation
            // number and the payment method.
            foreach(WebPayment wp in memberPayments)
            {
                // Manual_Connect is the fallback sale type when the invoice cannot be read.
                ConstSaleInv.TypeInd saleType = ConstSaleInv.TypeInd.Manual_Connect;
                SaleInvoice _invoice = new SaleInvoice(wp.SalesInvoiceID);
                if (_invoice != null)
                    saleType = _invoice.TypeInd;

                string details = string.Format("Sale ID: '{0}', " +
                    "Sale Type: '[{1}]{2}', " +
                    "External Audit: '{3}', " +
                    "Payment Method '{4}'.",
                    wp.SalesInvoiceID,
                    (int)saleType, GetSaleTypeDescription((byte)saleType), 
                    memberPayments.OnlineAuthID,
                    webPaymentMethodId);

                WriteLogToPlus2(siteID, eventId,
                    userID, pcID,
                    memberId, wp.BookingID < 0 ? 0 : wp.BookingID,
                    details,
                    tableName, fieldName, fieldFrom, fieldTo);
            }
        }

        /// <summary>
        /// Returns an empty string for sale types not listed here.
        /// </summary>
        private string GetSaleTypeDescription(int saleType)
        {
            string result = string.Empty;
            switch (saleType)
            {
                case (int)ConstSaleInv.TypeInd.Manual_Connect: result = "Manual"; break;
                case (int)ConstSaleInv.TypeInd.Subscription: result = "Subscription"; break;
                case (int)ConstSaleInv.TypeInd.POS_Connect: result = "POS"; break;
                case (int)ConstSaleInv.TypeInd.Booking: result = "Booking"; break;
                case (int)ConstSaleInv.TypeInd.Pocket: result = "Pocket"; break;
            }
            return result;
        }

        private void WriteLogToPlus2(string siteID, int eventID,
            string userID, int pcID,
            long memberID, long bookindID,
            string details,
            string tableName, string fieldName, string fieldFrom, string fieldTo)
        {
            // The event log is written through the payment data object, so it shares that object's
            // connection.
            Data.WebPayments _dataWebPayment = this._dataWebPayments != null ? this._dataWebPayments : new MeldaRen.Core.Data.WebPayments();
            Data.EventLog _el = new Data.EventLog(_dataWebPayment);
            _el.WriteEventLog(siteID, eventID, userID, pcID, memberID, bookindID, details, tableName, fieldName, fieldFrom, fieldTo);
        }

        /// <summary>
        /// Confirms if the webpayment method exists in the database
        /// </summary>
        /// <param name="webPaymentMethodID"></param>
        /// <returns></returns>
        private Boolean VerifyWebPaymentMethod(string webPaymentMethodID)
        {
            Data.WebPayments _dataWebPayment = this._dataWebPayments != null ? this._dataWebPayments : new MeldaRen.Core.Data.WebPayments();
            return _dataWebPayment.VerifyWebPaymentMethod(webPaymentMethodID);
        }

    }
}
