/*
 * Declares point-of-sale reading storage. It covers last-reading dates by site, user shift and
 * terminal, sales invoices and receipts gathered over a date range, and readings with their detail
 * lines. InsertReading returns an int, and the detail, lookup, delete and finalise calls key
 * readings by an int readingId. IsBlind is a settable property on the implementation.
 */
using MeldaRen.Core.Data.DataEntities;
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Data
{
    public interface IPOSReadingsData
    {
        LastPOSReadingDate GetLastPOSReadingDate(string siteId);
        LastPOSReadingDate GetLastPOSZReadingDate(string siteId);
        LastPOSReadingDate GetLastPOSUserShiftReadingDate(string siteId, string userId);
        LastPOSReadingDate GetLastPOSTerminalReadingDate(string siteId, int? PcId = null);
        /// <summary>
        /// startDate is required while endDate is nullable. pcId and locationInd are nullable too,
        /// and the receipts method below takes the same arguments.
        /// </summary>
        List<SalesInvoicesForPOSReading> GetSalesInvoicesForPOSReading(string siteId, int? pcId, string userId, int? locationInd, DateTime startDate, DateTime? endDate);
        List<ProcessSalesReceiptsForPOSReading> ProcessSalesReceiptsForPOSReading(string siteId, int? pcId, string userId, int? locationInd, DateTime startDate, DateTime? endDate);
        /// <summary>
        /// overIsBlindFlag and showInRestrictedView both default to false.
        /// </summary>
        void InsertReadingDetail(int readingId, int sequenceId, string printLine, string description, decimal value, bool overIsBlindFlag = false, bool showInRestrictedView= false);
        List<ReadingDetails> GetReadingDetails(int readingId);
        Readings GetReading(int readingId);
        List<Readings> GetArchivedReading(int lastNoOfDays, string siteId);
        void DeleteReading(int readingId);
        void MarkFinalReading(int readingId);
        /// <summary>
        /// The optional trailing arguments default to null, or to false for isFinal. The for-user
        /// and for-PC values are separate from the acting user and pcId.
        /// </summary>
        int InsertReading(string userId, string siteId, int readingType, string reference, int pcId, string forUserId = null, int? forPCID = null, bool isFinal = false, int? nextReadingId = null);
        bool UpdateReadingDetails(int id, string details);
        /// <summary>
        /// endDateTime, readingType and PCID are nullable, while startDateTime is required.
        /// </summary>
        List<Readings> GetReadings(DateTime startDateTime, DateTime? endDateTime, int? readingType, string userId, string siteId, int? PCID);
        void ClearBasketContentsAtEOD(string siteId);
        bool IsBlind { get; set; }


    }
}
