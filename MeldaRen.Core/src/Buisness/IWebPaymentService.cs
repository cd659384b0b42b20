using System.Collections.Generic;

namespace MeldaRen.Core.Buisness
{
	/// <summary>
	/// Web payment API service methods
	/// </summary>
	public interface IWebPaymentService
	{
		/// <summary>
		/// Gets the member payments.
		/// </summary>
		/// <param name="memberID">The member ID.</param>
		/// <param name="sessionID">The session ID.</param>
		/// <param name="includeProducts">if set to <c>true</c> [include products].</param>
		/// <returns></returns>
		WebPayments GetMemberPayments(int memberID, string sessionID, bool includeProducts, bool onlyUnpaidSales = false, bool includeInvoicingSales = false, int accountType = 0);

		/// <summary>
		/// Gets the member payments.
		/// </summary>
		/// <param name="memberID">The member ID.</param>
		/// <param name="sessionID">The session ID.</param>
		/// <param name="includeProducts">if set to <c>true</c> [include products].</param>
		/// <returns></returns>
		WebPayments GetMemberPayments(int memberID, string sessionID, bool includeProducts, bool onlyUnpaidSales = false);

		/// <summary>
		/// Gets the member payments.
		/// </summary>
		/// <param name="memberID">The member ID.</param>
		/// <param name="sessionID">The session ID.</param>
		/// <returns></returns>
		WebPayments GetMemberPayments(int memberID, string sessionID, int accountType);

		/// <summary>
		/// Gets the member payments.
		/// </summary>
		/// <param name="memberID">The member ID.</param>
		/// <param name="sessionID">The session ID.</param>
		/// <returns></returns>
		WebPayments GetMemberPayments(int memberID, string sessionID);

        /// <summary>
		/// Gets the member payments only.
		/// </summary>
		/// <param name="memberID">The member ID.</param>
		/// <param name="sessionID">The session ID.</param>
		/// <returns></returns>
		WebPayments GetMemberPaymentsOnly(int memberID, string sessionID);

		/// <summary>
		/// Deletes the web payments.
		/// </summary>
		/// <param name="sessionID">The session ID.</param>
		/// <returns></returns>
		bool DeleteWebPayments(string sessionID);

		/// <summary>
		/// Inserts the payments.
		/// </summary>
		/// <returns></returns>
		bool InsertPayments();

		/// <summary>
		/// Adds the specified wp.
		/// </summary>
		/// <param name="wp">The wp.</param>
		void Add(WebPayment wp);

		/// <summary>
		/// Updates the web payments.
		/// </summary>
		/// <param name="sessionID">The session ID.</param>
		/// <param name="paymentInd">The web online completion indicator.</param>
		/// <returns></returns>
		bool UpdateWebPayments(string sessionID, WebPaymentInd paymentInd);

		/// <summary>
		/// Returns only success or failure, while ProcessWebPayment below returns an int. The
		/// parameter lists match. Any explanation comes back through the out message. locationInd
		/// and typeInd both default to 3, and linkId and accountTypeInd default to 0. A null
		/// salesInvoiceIds is the default, meaning no invoice list is supplied. Because the
		/// defaults come after the out parameter, every call must supply the arguments up to
		/// message.
		/// </summary>
		bool ProcessWebPayments(
			string siteID,
			int memberID,
			string sessionID,
			string onlineAuthID,
			bool updateOnly,
			WebPaymentInd paymentInd,
			string webPaymentMethodID,
			string webPaymentUserId,
			int webPaymentPCID,
			string reference,
			out string message,
			int locationInd = 3,
			int typeInd = 3,
			int linkId = 0,
			bool includeInvoicingSales = false,
			int accountTypeInd = 0,
			List<int> salesInvoiceIds = null,
			bool onlyUnpaidSales = false,
			bool connectPayment = false);

		/// <summary>
		/// Same parameters and defaults as ProcessWebPayments, but it returns an int instead of a
		/// bool. Keep the two signatures in step when you change either, because callers may switch
		/// between them and expect the same argument order. The out message is required here too,
		/// and the optional arguments follow it.
		/// </summary>
		int ProcessWebPayment(
				string siteID,
				int memberID,
				string sessionID,
				string onlineAuthID,
				bool updateOnly,
				WebPaymentInd paymentInd,
				string webPaymentMethodID,
				string webPaymentUserId,
				int webPaymentPCID,
				string reference,
				out string message,
				int locationInd = 3,
				int typeInd = 3,
				int linkId = 0,
				bool includeInvoicingSales = false,
				int accountTypeInd = 0,
				List<int> salesInvoiceIds = null,
				bool onlyUnpaidSales = false,
				bool connectPayment = false);
			}
		}
