using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using MeldaRen.Core.Transport;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Data;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Business;

namespace MeldaRen.Core.Business
{
	/// <summary>
	/// Sales Invoice
	/// </summary>
	public sealed class SalesInvoice
	{
		/// <summary>
		/// Salesinvoice Id
		/// </summary>
		public int ID { get; set; }

		/// <summary>
		/// Member who made the purchase
		/// </summary>
		public int MemberID { get; set; }

		/// <summary>
		/// Member whom the purchase was made on behalf of
		/// </summary>
		public int ForMemberID { get; set; }
		
		/// <summary>
		/// Receipt Ids, if any, against the invoice
		/// </summary>
		public List<int> SalesReceiptIDs { get; set; }

		/// <summary>
		///  Sales Invoice Status
		/// </summary>
		public Constants.SaleInvoice.StatusInd SalesStatus{ get; set; }

		/// <summary>
		/// Sales Invoice Account Type
		/// </summary> 
		public Constants.SaleInvoice.AccountType AccountType { get; set; }

		/// <summary>
		/// Sales Invoice Type
		/// </summary>
		public Constants.SaleInvoice.TypeInd SalesType { get; set; }

		/// <summary>
		/// Date till which the payment has to be made
		/// </summary>
		public DateTime DueDate { get; set; }

		/// <summary>
		/// Remarks entered by the user
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Amount Paid against the invoice
		/// </summary>
		public decimal AmountPaid { get; set; }

		/// <summary>
		/// Optional Sales Reference
		/// </summary>
		public string SalesReference { get; set; }

		/// <summary>
		/// Total Price for the invoice items
		/// </summary>
		public decimal TotalPrice { get; set; }

		/// <summary>
		/// Products purchased
		/// </summary>
		public List<SalesInvoiceProduct> Products { get; set; }

		/// <summary>
		/// Start Date Time of the activity associated with the sales invoice
		/// </summary>
		public DateTime StartDateTime { get; set; }

		/// <summary>
		/// Description of the activity associated with the sales invoice
		/// </summary>
		public string ActivityDescription { get; set; }

		/// <summary>
		/// Optional Subscription Description
		/// </summary>
		public string SubscriptionDesc { get; set; }

		/// <summary>
		/// Subscription Start Date
		/// </summary>
		public DateTime StartDate { get; set; }

		/// <summary>
		/// Subscription End Date
		/// </summary>
		public DateTime EndDate { get; set; }

		/// <summary>
		/// Activity Type associated with the sales invoice
		/// </summary>
		public Constants.Activity.ActivityType ActivityType { get; set; }

		/// <summary>
		/// Duration for the booking made
		/// </summary>
		public int Duration { get; set; }

		///<summary>
		///Same as Activity.LinkId
		///Used to associate a set of sales invoice which 
		///belong to one group booking order.
		///</summary>
		public int SaleLinkId { get; set; }

		/// <summary>
		/// Bool to indicate whether to book all slots - Yes / False
		/// </summary>
		public byte BookAllSlotsInd { get; set; }

		/// <summary>
		/// Bool to indicate whether to charge product once - Yes / False
		/// </summary>
		public byte ChargeProductsOnceInd { get; set; }

		/// <summary>
		/// Bool to indicate whether to produce one one Invoice - Yes / False
		/// </summary>
		public byte ProduceOneInvoiceInd { get; set; }

		/// <summary>
		/// Sesion Start Date Time for aor booking in a group of sales invoice created
		/// </summary>
		public DateTime SessionStartDateTime { get; set; }

		/// <summary>
		/// Session End Date Time for a particular booking in a group of sales invoice created
		/// </summary>
		public DateTime SessionEndDateTime { get; set; }

		/// <summary>
		/// Total Session Count of a booking that became part of group booking
		/// Applicable in case of packages
		/// </summary>
		public int SessionCount { get; set; }

		/// <summary>
		/// Total Session Number of a booking that became part of group booking
		/// </summary>
		public int SessionNumber { get; set; }

		/// <summary>
		/// Session Date Time for a particular booking in a group of sales invoice created
		/// </summary>
		public DateTime SessionDateTime { get; set; }

		/// <summary>
		/// Reference no. of the activity associated with the sales invoice
		/// </summary>
		public int BookingId { get; set; }

		/// <summary>
		/// Identifier to group the sales invoices for the same member's group booking
		/// </summary>
		public int LinkId { get; set; }

		/// <summary>
		/// Template for ticket layout
		/// </summary>
		public string TicketLayout { get; set; }

		/// <summary>
		/// Basket discount
		/// </summary>
		public bool IsBasketDiscount { get; set; }

		/// <summary>
		/// Refund Reason
		/// </summary>
		public string RefundReason { get; set; }

		/// <summary>
		///	Payment Method Description
		/// </summary>
		public String PaymentMethodDescription { get; set; }

		/// <summary>
		/// Member details
		/// </summary>
		public Buisness.Member Member { get; set; }

		/// <summary>
		/// Site Desciption
		/// </summary>
		public string SiteDescription { get; set; }

		/// <summary>
		/// Non member name specified for pos sales while ID is 0
		/// </summary>
		public string NonMemberFirstName { get; set; }

		/// <summary>
		/// Non member name specified for pos sales while ID is 0
		/// </summary>
		public string NonMemberLastName { get; set; }

		/// <summary>
		/// Total membershi loyalty points linked to sales invoice
		/// </summary>
		public int LoyaltyPoints { get; set; }
	}

	/// <summary>
	/// Invoice Details
	/// </summary>
	public sealed class SalesInvoiceProduct
	{
		/// <summary>
		/// ID of Product/Resource/Subscription sold
		/// </summary>
		public string ProductID { get; set; }
	
		/// <summary>
		/// Unit Price of the Product
		/// </summary>
		public decimal UnitPrice { get; set; }

		/// <summary>
		/// Quantity of the Product
		/// </summary>
		public int Quantity { get; set; }

		/// <summary>
		/// Tax Rate applied on the product
		/// </summary>
		[XmlIgnore]
		public decimal TaxRate { get; set; }

		/// <summary>
		/// Description of the product
		/// </summary>
		[XmlIgnore]
		public string ProductDescription { get; set; }

		/// <summary>
		/// True - includes on the text only receipt.
		/// False - does not include on the text only receipt.
		/// </summary>
		public bool ReceiptInd { get; set; }

		/// <summary>
		/// ProductCounter
		/// </summary>
		public int ProductCounter { get; set; }

		/// <summary>
		/// AuxRecieptInd
		/// </summary>        
		[XmlIgnore]
		public byte AuxRecieptInd { get; set; }
	}
}
