/*
 * Declares sales invoice and receipt operations: reading invoice, discount and linked-receipt
 * details by member, receipt or invoice id, fetching receipt and ticket layouts and updating
 * ticket counters. It also covers crediting a member, which hands credit notes back, and mapping
 * link ids to invoice ids. It extends IBaseDataObject, so implementers also carry that base
 * contract.
 */
using System;
using System.Collections.Generic;
using MeldaRen.Core.Business;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.SaleInvoice;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Buisness
{
	public interface ISalesInvoices : IBaseDataObject
	{
		List<SaleInvoiceDiscount> GetReceiptDiscounts(int receiptId);

		List<SaleInvoice> GetInvoiceListDetails(List<int> invoiceList);

		/// <summary>
		/// Same input as GetInvoiceListDetails, but returns ISaleInvoiceService items instead of
		/// concrete SaleInvoice objects.
		/// </summary>
		List<ISaleInvoiceService> GetInvoiceListDetailsTestable(List<int> invoiceList);

		// Gets the member invoice details
		List<SalesInvoice> GetMembersInvoiceDetails(int memberId, int salesReceiptId, bool returnAllProducts = false, bool accountForReceiptInd = false);

		/// <summary>
		/// Overload taking several receipt ids and returning one PrintReceiptDetails rather than a
		/// list of SalesInvoice; both flags default to false.
		/// </summary>
		PrintReceiptDetails GetMembersInvoiceDetails(int memberId, List<int> salesReceiptIds, bool returnAllProducts = false, bool accountForReceiptInd = false);

		PrintReceiptDetails GetMembersInvoiceDetailsBySalesInvoiceId(int memberId, List<int> salesInvoiceIds, bool returnAllProducts = false, bool accountForReceiptInd = false);

		ReceiptLayout GetReceiptLayout(int pcId);

		List<int> GetLinkedReceipts(int receiptId);

		List<ReceiptLayout> GetAllReceiptLayout();

		TicketLayout GetTicketLayout(string layoutId);

		bool UpdateTicketCounter(List<int> bookingRefs, List<string> productIds, int memberId, List<int> bookingIds);

		/// <summary>
		/// Only memberId, productId and bookingId are required; the invoice id and booking
		/// reference default to null and the member-loaded flag to false.
		/// </summary>
		TicketPlaceHoldersData GetPlaceHoldersData(int memberId, string productId, int bookingId,
			bool isMemberAlreadyLoaded = false,
			int? salesInvoiceId = null,
			int? bookingRef = null);

		List<SalesInvoice> GetMembersInvoiceDetails(int memberID, DateTime dateFrom, DateTime dateTo, SearchDateType dateSearchType, SearchType typesToInclude, string productID);

		/// <summary>
		/// Method for adding credit notes.
		/// </summary>
		decimal CreditMember(int salesReceiptID, Constants.Members.CreditMemberType type, string paymentMethodID, string[] productIDs, decimal value,
			int[] salesInvoiceIDs, string siteID, int pcId, string userId, out SalesInvoiceCreditNote[] CreditNotes);

		int GetSalesReceiptMemberIdByExternalAudit(int externalAudit);

		// Get a member's invoicing account's invoices
		List<SalesInvoice> GetInvoicingAccountInvoices(int invoiceId);

		// get the CollectionInterface of the CollectionInterfaceOfSub (might be multiple) in the SI
		int GetCollectionInterfaceOfSubBySalesInvoiceId(int salesInvoiceId);

		// check of the receipt has any cashless payments
		bool IsCashlessReceipt(int salesReceiptid);

		/// <summary>
		/// Takes the link ids as a single string rather than a list, and returns invoice ids.
		/// </summary>
		List<int> GetSalesInvoiceIdBySaleLinkId(string saleLinkIdsCsv);

		List<int> GetSalesInvoiceIdByLinkIdForTypeInd(
			string saleLinkIdsCsv,
			int typeInd);

		// AddSalesReceiptAllocationsAdditionalDetails
		void AddSalesReceiptAllocationsAdditionalDetails(
			string salesInvoiceIdsCsv,
			int memberId);
		List<int> GetSalesInvoiceIdFromSalesReceiptAllocationAdditionalDetails(
			int salesInvoiceId,
			int salesReceiptId);
	}
}
