/*
 * Holds one sale invoice as a business object and moves it between its own fields and the
 * SaleInvoiceDetails transport object. Each constructor calls the empty Reset, then either copies
 * a details object in through SetDetails or loads by ID through Load. Load and the description and
 * product lookups use the injected ISaleInvoicesData when one is set, otherwise a new
 * Data.SaleInvoices. The payment methods turn each invoice into details with GetDetails and hand
 * the whole list to a new Data.SaleInvoices built from the two sales-receipt indicators. The
 * injected data object must be assigned before SetDetails or Load runs if the description lookup
 * is to use it.
 */
using System.Collections.Generic;
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants.SaleInvoice;
using MeldaRen.Core.Data;
using MeldaRen.Core.HelperClasses.Enums;
using MeldaRen.Core.Transport;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Subscriptions;
using System.Xml.Serialization;

namespace MeldaRen.Core.Buisness
{
	/// <summary>
	/// Every private field mirrors a SaleInvoiceDetails property, and SetDetails and GetDetails
	/// copy them across by name. Because the class is also exposed as ISaleInvoiceService, a field
	/// added here must be added to both copy methods or it will not travel.
	/// </summary>
	public class SaleInvoice : BaseBusinessObject, ISaleInvoiceService, ISaleInvoice
	{
		#region Declarations and Properties

		//NOTE: Do not add any property/method overloads to an existing object - it will break the service
		private byte _AccountTypeInd;
		private decimal _AmountCredited;
		private decimal _AmountDiscounted;
		private decimal _AmountPaid;
		private decimal _AmountRefunded;

		private int _CollatedInvoiceId;
		private System.DateTime _DueDate;
		private int _ExternalAudit;
		private int _ForMemberId;
		private int _ID;
		private System.DateTime _InvoicePrintedDate;
		private string _LinkId;
		private byte _LocationInd;
		private int _LoyaltyPoints;
		private int _MemberId;
		private string _PaymentMethodId;
		private int _PCID;
		private byte _ProFormaInd;
		private System.DateTime _RaisedDate;
		private string _Reference;
		private string _SiteId;
		private System.DateTime _StatusDate;
		private MeldaRen.Core.Constants.SaleInvoice.StatusInd _StatusInd;
		private decimal _Total;
		private MeldaRen.Core.Constants.SaleInvoice.TypeInd _TypeInd;
		private string _UserId;
		private string _RowGuid;
		private string _Information;
		private int _SaleLinkId;
		private byte _SaleModified;
		private decimal _CorporateDiscountAmount;
		private string _RaisedSiteId;
		private int _DishonourBookingId;
		private decimal _SubscriptionDiscountAmount;
		private bool _isInBasket;
		private int _discountLinkId;

	    /// <summary>
	    /// SetDetails fills this from the details object, but GetDetails does not copy it back, so
	    /// details built from this object carry whatever value SaleInvoiceDetails starts with.
	    /// </summary>
	    public MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd CollectioninterfaceInd
	    {
            get { return _CollectionInterfaceInd; } 
            set { _CollectionInterfaceInd = value; }
	    }
        private MeldaRen.Core.Constants.Subscriptions.CollectionInterfaceInd _CollectionInterfaceInd;


        /// <summary>
        /// Filled from details.PaymentDescription in SetDetails and not written back by GetDetails.
        /// </summary>
        private string _payementMethodDescription;
        /// <summary>
        /// Both description fields are set only when SetDetails runs with includeDescription true,
        /// and they stay null otherwise. GetDetails does not copy either of them.
        /// </summary>
        internal string _saleDescription;
        internal string _saleSecondLanguageDescription;

		// This property has been added to store the sytem setting ?useSalesReceiptsForExport?. = Yes,
		// this value is used in the PayInvoices method when invoking store procedure 'PaySubInvoices'
		private byte? _locationIndForSalesReceipt { get; set; }
		/// <summary>
		/// Both stay null unless the byte? constructor receives non-null values. The three payment
		/// methods pass them to the Data.SaleInvoices they create.
		/// </summary>
		private byte? _typeIndForSalesReceipt { get; set; }

		/// <summary>
		/// Optional data-access object, internal so other code in the assembly can supply it. When
		/// it is null, each method that reads it creates its own Data.SaleInvoices for that call.
		/// </summary>
		internal MeldaRen.Core.Data.ISaleInvoicesData _dataSaleInvoices;

		#endregion

		#region Constructors

		/// <summary>
		/// Reset has an empty body, so a new instance keeps the C# defaults: zero numbers, null
		/// strings, DateTime.MinValue and null receipt indicators.
		/// </summary>
		public SaleInvoice()
		{
			Reset();
		}

		/// <summary>
		/// A null argument leaves the matching field null. A value such as 2 is stored as 2 and
		/// reaches the data layer at the next payment call.
		/// </summary>
		public SaleInvoice(byte? locationIndForSalesReceipt, byte? typeIndForSalesReceipt)
		{
			Reset();

			if (locationIndForSalesReceipt != null)
				_locationIndForSalesReceipt = (byte)locationIndForSalesReceipt;

			if (typeIndForSalesReceipt != null)
				_typeIndForSalesReceipt = (byte)typeIndForSalesReceipt;
		}

		/// <summary>
		/// Only passes the connection string to the base class. No invoice is loaded.
		/// </summary>
		public SaleInvoice(string connectionString)
			: base(connectionString)
		{
			Reset();
		}

		/// <summary>
		/// _dataSaleInvoices is still null here, so the description lookup inside SetDetails uses a
		/// new default Data.SaleInvoices.
		/// </summary>
		public SaleInvoice(SaleInvoiceDetails details)
		{
			Reset();
			SetDetails(details, true);
		}

		public SaleInvoice(SaleInvoiceDetails details, MeldaRen.Core.Data.ISaleInvoicesData dataSaleInvoices)
		{
			Reset();
			// The assignment comes before SetDetails so that the description lookup goes through
			// the injected data object.
			_dataSaleInvoices = dataSaleInvoices;

			SetDetails(details, true);
		}

		/// <summary>
		/// Passing false skips the description lookup entirely, so no data call is made while
		/// copying.
		/// </summary>
		public SaleInvoice(SaleInvoiceDetails details, bool includeDescription)
		{
			Reset();
			SetDetails(details, includeDescription);
		}

		public SaleInvoice(SaleInvoiceDetails details, MeldaRen.Core.Data.ISaleInvoicesData dataSaleInvoices, bool includeDescription)
		{
			Reset();
			_dataSaleInvoices = dataSaleInvoices;

			SetDetails(details, includeDescription);
		}

		/// <summary>
		/// After Load, DataState is Loaded if the row was found and Empty if not. In the Empty case
		/// every field except _ID keeps its default.
		/// </summary>
		public SaleInvoice(int invoiceId)
		{
			Reset();
			_ID = invoiceId;
			Load(true);
		}

		public SaleInvoice(int invoiceId, MeldaRen.Core.Data.ISaleInvoicesData dataSaleInvoices)
		{
			Reset();
			_ID = invoiceId;
			// Both _ID and the data object must be set before Load, because Load reads both of
			// them.
			_dataSaleInvoices = dataSaleInvoices;

			Load(true);
		}

		public SaleInvoice(int invoiceId, bool includeDescription)
		{
			Reset();
			_ID = invoiceId;
			Load(includeDescription);
		}

		public SaleInvoice(int invoiceId, MeldaRen.Core.Data.ISaleInvoicesData dataSaleInvoices, bool includeDescription)
		{
			Reset();
			_ID = invoiceId;
			_dataSaleInvoices = dataSaleInvoices;

			Load(includeDescription);
		}

		#endregion

		#region Public Properties
		
		public byte AccountTypeInd
		{
			get { return _AccountTypeInd; }
			set { _AccountTypeInd = value; }
		}

		public decimal AmountCredited
		{
			get { return _AmountCredited; }
			set { _AmountCredited = value; }
		}

		public decimal AmountDiscounted
		{
			get { return _AmountDiscounted; }
			set { _AmountDiscounted = value; }
		}

		public decimal AmountPaid
		{
			get { return _AmountPaid; }
			set { _AmountPaid = value; }
		}

		public decimal AmountRefunded
		{
			get { return _AmountRefunded; }
			set { _AmountRefunded = value; }
		}

		public int CollatedInvoiceId
		{
			get { return _CollatedInvoiceId; }
			set { _CollatedInvoiceId = value; }
		}

		public System.DateTime DueDate
		{
			get { return _DueDate; }
			set { _DueDate = value; }
		}

		public int ExternalAudit
		{
			get { return _ExternalAudit; }
			set { _ExternalAudit = value; }
		}

		public int ForMemberId
		{
			get { return _ForMemberId; }
			set { _ForMemberId = value; }
		}

		public int ID
		{
			get { return _ID; }
			set { _ID = value; }
		}

		public System.DateTime InvoicePrintedDate
		{
			get { return _InvoicePrintedDate; }
			set { _InvoicePrintedDate = value; }
		}

		public string LinkId
		{
			get { return _LinkId; }
			set { _LinkId = value; }
		}

		public byte LocationInd
		{
			get { return _LocationInd; }
			set { _LocationInd = value; }
		}

		public int LoyaltyPoints
		{
			get { return _LoyaltyPoints; }
			set { _LoyaltyPoints = value; }
		}

		public int MemberId
		{
			get { return _MemberId; }
			set { _MemberId = value; }
		}

		public string PaymentMethodId
		{
			get { return _PaymentMethodId; }
			set { _PaymentMethodId = value; }
		}

		public int PCID
		{
			get { return _PCID; }
			set { _PCID = value; }
		}

		public byte ProFormaInd
		{
			get { return _ProFormaInd; }
			set { _ProFormaInd = value; }
		}

		public System.DateTime RaisedDate
		{
			get { return _RaisedDate; }
			set { _RaisedDate = value; }
		}

		public string Reference
		{
			get { return _Reference; }
			set { _Reference = value; }
		}

		public string SiteId
		{
			get { return _SiteId; }
			set { _SiteId = value; }
		}

		public System.DateTime StatusDate
		{
			get { return _StatusDate; }
			set { _StatusDate = value; }
		}

		public MeldaRen.Core.Constants.SaleInvoice.StatusInd StatusInd
		{
			get { return _StatusInd; }
			set { _StatusInd = value; }
		}

		public decimal Total
		{
			get { return _Total; }
			set { _Total = value; }
		}

		public MeldaRen.Core.Constants.SaleInvoice.TypeInd TypeInd
		{
			get { return _TypeInd; }
			set { _TypeInd = value; }
		}

		public string UserId
		{
			get { return _UserId; }
			set { _UserId = value; }
		}

		public string RowGuid
		{
			get { return _RowGuid; }
			set { _RowGuid = value; }
		}

		public string Information
		{
			get { return _Information; }
			set { _Information = value; }
		}

		public int SaleLinkId
		{
			get { return _SaleLinkId; }
			set { _SaleLinkId = value; }
		}

		public byte SaleModified
		{
			get { return _SaleModified; }
			set { _SaleModified = value; }
		}

		public decimal CorporateDiscountAmount
		{
			get { return _CorporateDiscountAmount; }
			set { _CorporateDiscountAmount = value; }
		}

		public string RaisedSiteId
		{
			get { return _RaisedSiteId; }
			set { _RaisedSiteId = value; }
		}

		public int DishonourBookingId
		{
			get { return _DishonourBookingId; }
			set { _DishonourBookingId = value; }
		}

		public decimal SubscriptionDiscountAmount
		{
			get { return _SubscriptionDiscountAmount; }
			set { _SubscriptionDiscountAmount = value; }
		}

		public string PayementMethodDescription
		{
			get { return _payementMethodDescription; }
			set { _payementMethodDescription = value; }
		}

		public string SaleDescription
		{
			get { return _saleDescription; }
			set { _saleDescription = value; }
		}

        public string SaleSecondLanguageDescription
        {
            get { return _saleSecondLanguageDescription; }
            set { _saleSecondLanguageDescription = value; }
        }

		/// <summary>
		/// ** Not serialised to the service **
		/// </summary>
		[XmlIgnore]
		public bool IsInBasket
		{
			// Copied in both directions by SetDetails and GetDetails, even though XmlIgnore keeps
			// it out of the serialised form.
			get { return _isInBasket; }
			set { _isInBasket = value; }
		}

		/// <summary>
		/// ** Not serialised to the service ** - Use SetDiscountLinkId instead
		/// </summary>
		[XmlIgnore]
		public int DiscounLinkId
		{
			get { return _discountLinkId; }
			set { _discountLinkId = value; }
		}

		#endregion

		#region Public Methods

		#region Reset

		/// <summary>
		/// Because the body is empty, calling Reset on a populated invoice changes nothing.
		/// </summary>
		public void Reset()
		{
		}

		#endregion

		#region PayInvoices

		[System.Obsolete("Please use method overload which accepts PCID parameter")]
		public bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId)
		{
			// Forwards with an empty reference to the seven-argument overload, which in turn adds
			// a pcId.
			return PayInvoices(invoicesToPay, memberId, paymentMethod, siteId, userId, externalAuditId, string.Empty);
		}

		[System.Obsolete("Please use method overload which accepts PCID parameter")]
		public bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference)
		{
			// Forwards with a fixed pcId of 11000.
			return PayInvoices(invoicesToPay, memberId, paymentMethod, siteId, userId, externalAuditId, reference, 11000);
		}

		public bool PayInvoices(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference, int pcId)
		{
			// Each invoice is converted with GetDetails, so the data layer receives the amounts
			// held in memory, not freshly loaded ones. Every converted item is marked Loaded,
			// whichever way the invoice was built.
			List<SaleInvoiceDetails> invoiceDetails = new List<SaleInvoiceDetails>();

			foreach (SaleInvoice invoice in invoicesToPay)
			{
				invoiceDetails.Add(invoice.GetDetails());
			}

			// This local Data.SaleInvoices hides the field of the same name, so an injected data
			// object is not used for payment.
			Data.SaleInvoices _dataSaleInvoices = new Data.SaleInvoices(_locationIndForSalesReceipt, _typeIndForSalesReceipt);
			// Every invoice in the list is paid with status Paid; the whole list goes
			// in one call, and an empty list is passed on as is.
			return _dataSaleInvoices.PaySubInvoices(invoiceDetails, Core.Constants.SaleInvoice.StatusInd.Paid, memberId, externalAuditId, paymentMethod, userId, siteId, reference, pcId);
		}

		/// <summary>
		/// Builds details the same way as PayInvoices but settles them in one call. The int result
		/// and totalPaid both come straight from the data layer.
		/// </summary>
		public int PayInvoicesWithSingleReceipt(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference, int pcid, out decimal totalPaid)
		{
			List<SaleInvoiceDetails> invoiceDetails = new List<SaleInvoiceDetails>();

			foreach (SaleInvoice invoice in invoicesToPay)
			{
				invoiceDetails.Add(invoice.GetDetails());
			}

			Data.SaleInvoices _dataSaleInvoices = new Data.SaleInvoices(_locationIndForSalesReceipt, _typeIndForSalesReceipt);
			return _dataSaleInvoices.PayInvoicesWithSingleReceipt(invoiceDetails, Core.Constants.SaleInvoice.StatusInd.Paid, memberId, externalAuditId, paymentMethod, userId, siteId, reference, pcid, out totalPaid);
		}

		/// <summary>
		/// Converts each invoice with GetDetails, then passes the status Paid together with the
		/// caller's accountType and salesReceiptStatus to the data layer in one call.
		/// </summary>
		public int TransferAndPayInvoicesWithExistingReceipt(List<SaleInvoice> invoicesToPay, int memberId, string paymentMethod, string siteId, string userId, int externalAuditId, string reference, int pcid, AccountTypeEnum accountType, SalesReceiptStatus salesReceiptStatus, out decimal totalPaid)
		{
			List<SaleInvoiceDetails> invoiceDetails = new List<SaleInvoiceDetails>();

			foreach (SaleInvoice invoice in invoicesToPay)
			{
				invoiceDetails.Add(invoice.GetDetails());
			}

			Data.SaleInvoices _dataSaleInvoices = new Data.SaleInvoices(_locationIndForSalesReceipt, _typeIndForSalesReceipt);
			return _dataSaleInvoices.TransferAndPayInvoicesWithExistingReceipt(invoiceDetails, MeldaRen.Core.Constants.SaleInvoice.StatusInd.Paid, memberId, externalAuditId, paymentMethod, userId, siteId, reference, pcid, accountType, salesReceiptStatus, out totalPaid);
		}

        #endregion

		/// <summary>
		/// Always uses a new Data.SaleInvoices, even when one was injected, and the result comes
		/// only from the invoiceId argument.
		/// </summary>
		public string GetInvoiceDescription(int invoiceId)
		{
			Data.SaleInvoices _dataSaleInvoice = new Data.SaleInvoices();

			return _dataSaleInvoice.GetInvoiceDescription(invoiceId);
		}

		/// <summary>
		/// Uses the injected data object when it is set. SetDetails calls this method to fill both
		/// description fields.
		/// </summary>
		public Descriptions GetInvoiceDescriptionWithSecondLanguage(int invoiceId)
		{
			MeldaRen.Core.Data.ISaleInvoicesData _dataSaleInvoices = this._dataSaleInvoices ?? new MeldaRen.Core.Data.SaleInvoices();

			return _dataSaleInvoices.GetInvoiceDescriptionWithSecondLanguage(invoiceId);
		}

		public List<SaleInvoiceProduct> GetInvoiceProducts(int invoiceId)
		{
			MeldaRen.Core.Data.ISaleInvoicesData _dataSaleInvoices = this._dataSaleInvoices ?? new MeldaRen.Core.Data.SaleInvoices();

			return _dataSaleInvoices.GetInvoiceProducts(invoiceId);
		}

		/// <summary>
		/// The ids are joined into one string with ToCommaSeparatedString before the lookup. A new
		/// Data.SaleInvoices is created here whether or not one was injected.
		/// </summary>
		public List<SaleInvoiceProduct> GetInvoicesProducts(List<int> invoiceIds)
		{
			Data.SaleInvoices _saleInvoices = new Data.SaleInvoices();
            string invoiceIdsInStringFormat = invoiceIds.ToCommaSeparatedString();
			return _saleInvoices.GetInvoicesProducts(invoiceIdsInStringFormat);
		}

		/// <summary>
		/// Voids by the current _ID. On an instance that was never loaded or filled, _ID is 0.
		/// </summary>
		public bool Void()
		{
			Data.SaleInvoices _dataSaleInvoice = new Data.SaleInvoices();

			return _dataSaleInvoice.Void(_ID);
		}

		/// <summary>
		/// Returns true only when Load ends with DataState Loaded. If the lookup fails, ID already
		/// holds the new value while the other fields keep their earlier contents.
		/// </summary>
		public bool Retrieve(int invoiceId)
		{
			ID = invoiceId;
			Load(true);

			return (DataState == MeldaRen.Core.Transport.DataState.Loaded);
		}

		/// <summary>
		/// Works the same as the one-argument Retrieve, except that includeDescription decides
		/// whether the descriptions are fetched.
		/// </summary>
		public bool Retrieve(int invoiceId, bool includeDescription)
		{
			ID = invoiceId;
			Load(includeDescription);

			return (DataState == MeldaRen.Core.Transport.DataState.Loaded);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// When the lookup does not return Loaded, SetDetails is skipped. The object then keeps its
		/// old field values and only DataState changes to Empty.
		/// </summary>
		private void Load(bool includeDescription)
		{
			MeldaRen.Core.Data.ISaleInvoicesData _dataSaleInvoice = _dataSaleInvoices ?? new MeldaRen.Core.Data.SaleInvoices();
			SaleInvoiceDetails details = _dataSaleInvoice.Retrieve(ID);

			if (MeldaRen.Core.Transport.DataState.Loaded == details.DataState)
			{
				SetDetails(details, includeDescription);
				// SetDetails has already copied details.DataState, so this assignment confirms the
				// same Loaded value.
				DataState = Core.Transport.DataState.Loaded;
			}
			else
			{
				DataState = Core.Transport.DataState.Empty;
			}
		}

		/// <summary>
		/// Overwrites every mirrored field, including _ID, so any later description lookup uses the
		/// ID from details. DataState is taken from details, so a constructor given details marked
		/// Empty produces an Empty invoice.
		/// </summary>
		internal void SetDetails(SaleInvoiceDetails details, bool includeDescription)
		{
			_AccountTypeInd = details.AccountTypeInd;
			_AmountCredited = details.AmountCredited;
			_AmountDiscounted = details.AmountDiscounted;
			_AmountPaid = details.AmountPaid;
			_AmountRefunded = details.AmountRefunded;
			_CollatedInvoiceId = details.CollatedInvoiceId;
			_DueDate = details.DueDate;
			_ExternalAudit = details.ExternalAudit;
			_ForMemberId = details.ForMemberId;
			_ID = details.ID;
			_InvoicePrintedDate = details.InvoicePrintedDate;
			_LinkId = details.LinkId;
			_LocationInd = details.LocationInd;
			_LoyaltyPoints = details.LoyaltyPoints;
			_MemberId = details.MemberId;
			_PaymentMethodId = details.PaymentMethodId;
			_PCID = details.PCID;
			_ProFormaInd = details.ProFormaInd;
			_RaisedDate = details.RaisedDate;
			_Reference = details.Reference;
			_SiteId = details.SiteId;
			_StatusDate = details.StatusDate;
			_StatusInd = details.StatusInd;
			_Total = details.Total;
			_TypeInd = details.TypeInd;
			_UserId = details.UserId;
			_RowGuid = details.RowGuid;
			_Information = details.Information;
			_SaleLinkId = details.SaleLinkId;
			// SaleModified is nullable on the details object. A null value is stored as 0 because
			// this field is a plain byte.
			_SaleModified = details.SaleModified ?? (byte)0;
			_CorporateDiscountAmount = details.CorporateDiscountAmount;
			_RaisedSiteId = details.RaisedSiteId;
			_DishonourBookingId = details.DishonourBookingId;
			_SubscriptionDiscountAmount = details.SubscriptionDiscountAmount;
			_payementMethodDescription = details.PaymentDescription;
		    _CollectionInterfaceInd = details.CollectionInterfaceInd;

			// This lookup adds a data call for every invoice built with descriptions. It uses _ID,
			// which was just copied from details.ID.
			if (includeDescription)
			{
				Descriptions descriptions = GetInvoiceDescriptionWithSecondLanguage(_ID);
				_saleDescription = descriptions.Description;
                _saleSecondLanguageDescription = descriptions.SecondLanguageDescription;
			}

			// These two values are copied after the description lookup and do not depend on
			// includeDescription.
			_isInBasket = details.IsInBasket;
			_discountLinkId = details.DiscountLinkId;

			_dataState = details.DataState;
		}

		/// <summary>
		/// Builds a fresh details object every time, so changing the returned object leaves this
		/// invoice untouched. CollectioninterfaceInd, PayementMethodDescription and both sale
		/// descriptions are not copied into it.
		/// </summary>
		public SaleInvoiceDetails GetDetails()
		{
			SaleInvoiceDetails details = new SaleInvoiceDetails();

			details.AccountTypeInd = _AccountTypeInd;
			details.AmountCredited = _AmountCredited;
			details.AmountDiscounted = _AmountDiscounted;
			details.AmountPaid = _AmountPaid;
			details.AmountRefunded = _AmountRefunded;
			details.CollatedInvoiceId = _CollatedInvoiceId;
			details.DueDate = _DueDate;
			details.ExternalAudit = _ExternalAudit;
			details.ForMemberId = _ForMemberId;
			details.ID = _ID;
			details.InvoicePrintedDate = _InvoicePrintedDate;
			details.LinkId = _LinkId;
			details.LocationInd = _LocationInd;
			details.LoyaltyPoints = _LoyaltyPoints;
			details.MemberId = _MemberId;
			details.PaymentMethodId = _PaymentMethodId;
			details.PCID = _PCID;
			details.ProFormaInd = _ProFormaInd;
			details.RaisedDate = _RaisedDate;
			details.Reference = _Reference;
			details.SiteId = _SiteId;
			details.StatusDate = _StatusDate;
			details.StatusInd = _StatusInd;
			details.Total = _Total;
			details.TypeInd = _TypeInd;
			details.UserId = _UserId;
			details.RowGuid = _RowGuid;
			details.Information = _Information;
			details.SaleLinkId = _SaleLinkId;
			details.SaleModified = _SaleModified;
			details.CorporateDiscountAmount = _CorporateDiscountAmount;
			details.RaisedSiteId = _RaisedSiteId;
			details.DishonourBookingId = _DishonourBookingId;
			details.SubscriptionDiscountAmount = _SubscriptionDiscountAmount;
			// The result is always marked Loaded, whatever this object's own DataState is. For
			// example, an invoice whose Retrieve failed still produces details marked Loaded.
			details.DataState = MeldaRen.Core.Transport.DataState.Loaded;
			details.IsInBasket = _isInBasket;
			details.DiscountLinkId = _discountLinkId;

			return details;
		}

		#endregion
	}
}
