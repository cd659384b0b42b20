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
        Pocket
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
        /// Not_Set is 99, kept clear of the sequential values above.
        /// </summary>
        [EnumMember]
        Not_Set = 99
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
}
