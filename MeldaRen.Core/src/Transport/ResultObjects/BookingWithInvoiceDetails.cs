/*
 * Joins a booking to the sales invoice raised for it. It carries the booking's times, capacity,
 * waiting-list and party data, the site and activity descriptions in two languages, and the
 * invoice and receipt ids, total and status, so callers can show a booking and its payment state
 * together.
 */
using System;
using System.Collections.Generic;

using MeldaRen.Core.Constants.Activity;
using MeldaRen.Core.HelperClasses;



namespace MeldaRen.Core.Transport.ResultObjects
{
    public class BookingWithInvoiceDetails
    {
        public string ActivityId { get; set; }
        public string Comments { get; set; }
        public DateTime EndDateTime { get; set; }
        public int BookingId { get; set; }
        /// <summary>
        /// MaxBookees, MergedSlotCount and MinBookes are short, while BookeesCount and the
        /// waiting-list counts are int.
        /// </summary>
        public short MaxBookees { get; set; }
        public short MergedSlotCount { get; set; }
        public short MinBookes { get; set; }
        public int PCID { get; set; }
        public DateTime StartDateTime { get; set; }
        public string UserID { get; set; }
        public string BookingDisplayName { get; set; }
        /// <summary>
        /// WaitingList flags a waiting-list entry; WaitingListPosition and WaitingListCount give
        /// its place and the queue length.
        /// </summary>
        public bool WaitingList { get; set; }
        public string Description { get; set; }
        public int SwipeCheckPeriod { get; set; }
        public int BookeesCount { get; set; }
        public string SecondLanguageDescription { get; set; }
        public string SiteDescription { get; set; }
        public string SecondLanguageSiteDescription { get; set; }
        public int WaitingListPosition { get; set; }
        public bool IsAttended { get; set; }
        public string SiteID { get; set; }
        /// <summary>
        /// The invoice fields default to 0 and the default status when no invoice is attached,
        /// because no constructor sets them.
        /// </summary>
        public int SalesInvoiceId { get; set; }
        public decimal SalesInvoiceTotal { get; set; }
        /// <summary>
        /// The status uses the enum nested in BookingInfo, not a SaleInvoice constant.
        /// </summary>
        public BookingInfo.SalesInvoiceStatuses SalesInvoiceStatus { get; set; }
        public int SalesReceiptId { get; set; }
        public int BookingRef { get; set; }
        public ActivityType ActivityType { get; set; }
        public int WaitingListCount { get; set; }
        public string SubTypeID { get; set; }
        public string SubTypeDescription { get; set; }
        public int PartySize { get; set; }
        /// <summary>
        /// No constructor creates this list, so it stays null until assigned, even when
        /// IsPartyBooking is true.
        /// </summary>
        public List<AdditionalPartyDetails> PartyDetails { get; set; }
        public bool IsPartyBooking { get; set; }
        public int MemberId { get; set; }
        /// <summary>
        /// LinkedMemberId is separate from MemberId; both default to 0 when not set.
        /// </summary>
        public int LinkedMemberId { get; set; }
    }
}
