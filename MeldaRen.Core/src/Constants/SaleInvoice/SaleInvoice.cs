using System;
using System.Runtime.Serialization;


namespace MeldaRen.Core.Constants.SaleInvoice
{
    /// <summary>
    /// Indicates how the Sale/Invoice instance was raised
    /// </summary>
    [DataContract, Serializable]
    public enum TypeInd : byte
    {
        /// <summary>
        /// SOAP interface usage
        /// </summary>
        [EnumMember]
        Manual_Connect = 0,

        /// <summary>
        /// Stored in a byte; the [EnumMember] attribute makes the member part of the data contract,
        /// so its name travels in serialized data.
        /// </summary>
        [EnumMember]
        Subscriptions = 1,

        [EnumMember]
        POS = 2,

        [EnumMember]
        Bookings = 3,

        /// <summary>
        /// Pocket has no explicit value and follows Bookings, so it is 4.
        /// </summary>
        [EnumMember]
        Pocket,

        /// <summary>
        /// An item sold offline and entered afterwards.
        /// </summary>
        [EnumMember]
        Offline_Item = 5,

        /// <summary>
        /// Names used by some callers for the values above; they are not part of the data contract.
        /// </summary>
        Subscription = Subscriptions,
        POS_Connect = POS,
        Booking = Bookings,
        /// <summary>
        /// The invoices raised for a booking, found by its booking reference.
        /// </summary>
        SalesInvoice = Bookings,
        /// <summary>
        /// A booking paid through the member's basket; its link id is the booking reference.
        /// </summary>
        BookingBasket = Bookings
    }

    /// <summary>
    /// The [DataContract] enum is serialized by member name. Renaming a member breaks existing
    /// clients, and numeric values are still stored.
    /// </summary>
    [DataContract, Serializable]
    public enum StatusInd : byte
    {
        [EnumMember]
        Unpaid = 0,

        /// <summary>
        /// Implicit values from here on: Part_Paid 1, Paid 2, Void 3, Part_Credited 4,
        /// Paid_PartCredited 5, Credited 6, Credit_Note 7, Pending 8. Inserting a member shifts
        /// every later value.
        /// </summary>
        [EnumMember]
        Part_Paid,

        [EnumMember]
        Paid,

        [EnumMember]
        Void,

        [EnumMember]
        Part_Credited,

        [EnumMember]
        Paid_PartCredited,

        [EnumMember]
        Credited,

        /// <summary>
        /// Instance is a member/subscription refund
        /// </summary>
        [EnumMember]
        Credit_Note,

        [EnumMember]
        Pending,

        /// <summary>
        /// The amount was written off and is still counted as owed.
        /// </summary>
        [EnumMember]
        WriteOff = 9,

        /// <summary>
        /// The payment attempt failed.
        /// </summary>
        [EnumMember]
        Failed = 10,

        /// <summary>
        /// A line paid through a payment linked to another sale.
        /// </summary>
        [EnumMember]
        LinkedPayment = 11,

        /// <summary>
        /// Not_Set is 99, kept clear of the sequential values above.
        /// </summary>
        [EnumMember]
        Not_Set = 99,

        /// <summary>
        /// Names used by some callers for the values above; they are not part of the data contract.
        /// None, UnPaid and Current are an invoice with nothing paid yet, PartialPayment one part paid.
        /// </summary>
        None = Unpaid,
        UnPaid = Unpaid,
        Current = Unpaid,
        PartialPayment = Part_Paid
    }

    /// <summary>
    /// Not a data contract, with implicit byte values from Normal (0) to Reserved (3).
    /// </summary>
    public enum AccountType : byte
    {
        Normal,
        Cashless,
        Invoicing,
        Reserved
    }

    /// <summary>
    /// Implicit values: RaisedDate 0, StatusDate 1, DueDate 2.
    /// </summary>
    public enum SearchDateType : byte
    {
        /// <summary>
        /// The time it was first created [in this electronic form]
        /// </summary>
        RaisedDate,

        /// <summary>
        /// System stamped specific date and time which flags when the status of an instance is changed
        /// </summary>
        StatusDate,

        /// <summary>
        /// Interpet as: Due for payment on
        /// </summary>
        DueDate
    }

    /// <summary>
    /// All is 0 and so the default, meaning no paid-status filter applies.
    /// </summary>
    public enum SearchType : byte
    {
        All = 0,

        Paid,

        UnPaid
    }

    /// <summary>
    /// All is 99, apart from the real designations (0-3).
    /// </summary>
    public enum Designation : byte
    {
        Office,

        Reception,

        VIP,

        KioskAndWeb,

        All = 99
    };

    /// <summary>
    /// Implicit byte values from UnAllocated (0) to Refunded (4).
    /// </summary>
    public enum SalesReceiptStatus : byte
    {
        UnAllocated,
        PartAllocated,
        Allocated,
        Voided,
        Refunded
    }

    /// <summary>
    /// The account an invoice is raised against (AccountTypeInd, a byte column; see AccountType).
    /// Kept as constants so that they compare with the byte directly.
    /// </summary>
    public static class AccountTypeInd
    {
        /// <summary>
        /// A sale to the member on the normal account.
        /// </summary>
        public const byte MemberSale = (byte)AccountType.Normal;

        /// <summary>
        /// A normal account invoice that the member is debited with.
        /// </summary>
        public const byte Debit = (byte)AccountType.Normal;
    }

    /// <summary>
    /// Where a sale or receipt was raised (LocationInd). Point of sale is 3, reception and the
    /// call centre 2, fitness 4.
    /// </summary>
    public enum LocationInd
    {
        Undefined = 0,
        ExternalTerminal = 5,
        BookerSoftware = 6,
        WellbeingKioskSoftware = 7
    }

    /// <summary>
    /// BookAllSlotsInd of a booking: 0 (or none) books one slot of a course, 1 books all of them.
    /// </summary>
    public enum BookAllSlotsIndicator
    {
        SingleSlot = 0,
        BookAllSlots = 1
    }
}
