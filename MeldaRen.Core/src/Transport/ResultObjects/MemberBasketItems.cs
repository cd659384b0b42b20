/*
 * Describes one line in a member's basket as read back from a sales invoice. Each line carries the
 * product, the quantity and the amounts, dates from raising to due, and the activity or
 * subscription it belongs to. It also holds booking, discount, promotion, ticket and payment
 * details. The class only holds values: it computes nothing and checks no relation between them.
 */
using System;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Constants.Activity;
using MeldaRen.Core.Constants.SaleInvoice;
using MeldaRen.Core.HelperClasses.Enums;



namespace MeldaRen.Core.Transport.ResultObjects
{
    public class MemberBasketItems
    {
        /// <summary>
        /// Several lines can share one SalesInvoiceId, because each line is a product on that
        /// invoice.
        /// </summary>
        public int SalesInvoiceId { get; set; }
        public string ProductId { get; set; }
        public string ProductDescription { get; set; }
        public int Quantity { get; set; }
        public DateTime RaisedDate { get; set; }
        /// <summary>
        /// Total, ProductAmount, TaxAmount, GrossAmount and NetAmount are stored separately;
        /// nothing here derives one from the others or checks that they agree.
        /// </summary>
        public decimal Total { get; set; }
        /// <summary>
        /// TypeInd is a single byte, so it holds 0 to 255.
        /// </summary>
        public Byte TypeInd { get; set; }
        public string PriceLevelId { get; set; }
        public DateTime StatusDate { get; set; }
        public DateTime DueDate { get; set; }
        /// <summary>
        /// StartDateTime and SubStartDate/SubEndDate are non-nullable, so a line without a booking
        /// or subscription carries DateTime.MinValue unless the reader sets them.
        /// </summary>
        public DateTime StartDateTime { get; set; }
        public decimal ProductAmount { get; set; }
        public string ActivityDescription { get; set; }
        public string SubscriptionDescription { get; set; }
        public DateTime SubStartDate { get; set; }
        public DateTime SubEndDate { get; set; }
        public string TaxCodeId { get; set; }
        public string TimeBandId { get; set; }
        public decimal TaxAmount { get; set; }
        public decimal GrossAmount { get; set; }
        public decimal NetAmount { get; set; }
        public Int32 BookingId { get; set; }
        public int MemberId { get; set; }
        /// <summary>
        /// HostId, LinkID, SaleLinkID, MaxBookees and BasketDiscountPercentage are nullable, so
        /// null means absent, as opposed to zero.
        /// </summary>
        public int? HostId { get; set; }
        public StatusInd InvoiceStatus { get; set; }
        public string SiteDescription { get; set; }
        public ActivityType ActType { get; set; }
        public Int32? LinkID { get; set; }
        /// <summary>
        /// BookinRef is a string, while BookingId is an Int32.
        /// </summary>
        public string BookinRef { get; set; }
        public string ActivityId { get; set; }
        public int Duration { get; set; }
        public Int32 DiscountId { get; set; }
        public int BasketCount { get; set; }
        /// <summary>
        /// WaitingListInd is a short indicator, not a bool.
        /// </summary>
        public short WaitingListInd { get; set; }
        public string BookingDisplayName { get; set; }
        public string ContactInfo { get; set; }
        /// <summary>
        /// IsBasketDiscount and DiscType describe the discount, DiscountId names it, and
        /// BasketDiscountPercentage is set only when a percentage applies.
        /// </summary>
        public bool IsBasketDiscount { get; set; }
        public DiscountType DiscType { get; set; }
        public Int32? SaleLinkID { get; set; }
        public decimal? BasketDiscountPercentage { get; set; }
        public bool SeatsAvailable { get; set; }
        public decimal TaxRate { get; set; }
        public Int32? MaxBookees { get; set; }
        /// <summary>
        /// PromotionAmount and PromotionFrequency default to 0 when no promotion applies.
        /// </summary>
        public decimal PromotionAmount { get; set; }
        public int PromotionFrequency { get; set; }
        public string ReasonCode { get; set; }
        public string TicketLayout { get; set; }
        public int TicketPrintedCount { get; set; }
        public int PaymentTypeInd { get; set; }
        public int PayingMemberId { get; set; }
        /// <summary>
        /// These payment indicators are ints rather than bools, so values beyond 0 and 1 are not
        /// ruled out here.
        /// </summary>
        public int ForceBookingPaymentIndForPriceLevel { get; set; }
        public int IgnoreForceBookingPaymentInd { get; set; }
        /// <summary>
        /// BookingMemberId, PayingMemberId and MemberId are kept apart, so the member who booked,
        /// the member who pays and the member on the line can differ.
        /// </summary>
        public int BookingMemberId { get; set; }
        public string Ticket { get; set; }
        /// <summary>
        /// Another int indicator, kept with ProductTypeInd rather than as a bool.
        /// </summary>
        public int PurchaseWithLoyaltyPointsInd { get; set; }
        public int ProductTypeInd { get; set; }
        public bool IsOneOff { get; set; }
        public bool IsMemberShipProduct { get; set; }
        public string Information { get; set; }
        public string InvoiceReference { get; set; }
        public bool PartyInd { get; set; }
        public bool KeyBookeeInd { get; set; }
        public string BookeeName { get; set; }
        /// <summary>
        /// UsedSubRef is a string reference, unlike the int subscription refs on other result
        /// objects.
        /// </summary>
        public string UsedSubRef { get; set; }
    }
}
