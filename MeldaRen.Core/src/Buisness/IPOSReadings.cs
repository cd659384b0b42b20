using System;
using System.Collections.Generic;
using System.Transactions;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Utilities;
using MeldaRen.Core.Transport.ResultObjects;
using MeldaRen.Core.Data.BaseObjects;
using System.Threading;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Till readings contract. Each Generate* method returns the new reading id, and eventLogDetail
    /// is an out parameter, so callers must receive it even when they ignore it.
    /// </summary>
    public interface IPOSReadings
    {
        /// <summary>
        /// This method generates a X reading.
        /// </summary>
        /// <param name="userId">User Identifier</param>
        /// <param name="userName">User Name</param>
        /// <param name="pcId">PC Identifier</param>
        /// <param name="locationInd">The name of the location where the sales was created - Retail or Terminal</param>
        /// <param name="siteId">Site Identifier</param>
        /// <param name="reference">Additional information based on location chosen - For example, for Retail, it is the User Name, if Terminal, it is the Terminal Name  </param>
        /// <param name="amount">Total amount for the transaction</param>
        /// <param name="printProductDetails">Indicates whether the product information has to be printed</param>
        /// <param name="printCostCentreDetails">Indicates whether the cost centre information has to be printed</param>
        /// <param name="printDepartmentDetails">Indicates whether the department information has to be printed</param>
        /// <param name="eventLogDetail">The event log which records all the transactions</param>
        /// <param name="cultureString">Culture for creating the reading</param>
        /// <param name="dateFormat">Date Format</param>
        /// <param name="printSaleDetails">Indicates whether the sales information has to be printed</param>
        /// <param name="printPaymentDetails">Indicates whether the payment information has to be printed</param>
        /// <param name="showReadings">Indicates whether we want to create a snapshot</param>
        /// <param name="totals">List of Counted Totals</param>
        /// <returns>Reading Id</returns>
        int GenerateXReading(
       string userId,
       string userName,
       int pcId,
       int? locationInd,
       string siteId,
       string reference,
       decimal amount,
       bool printProductDetails,
       bool printCostCentreDetails,
       bool printDepartmentDetails,
       out string eventLogDetail,
       string cultureString = "en-GB",
       string dateFormat = "dd/MM/yyyy HH:mm",
       bool printSaleDetails = false,
       bool printPaymentDetails = false,
       bool showReadings = false,
       bool isBlind = false,
       List<CountedTotal> totals = null,
       bool printCashless = false
            );

        /// <summary>
        /// This method generates a Z reading.
        /// </summary>
        /// <param name="userId">User Identifier</param>
        /// <param name="userName">User Name</param>
        /// <param name="pcId">PC Identifier</param>
        /// <param name="locationInd">The name of the location where the sales was created - Retail or Terminal</param>
        /// <param name="siteId">Site Identifier</param>
        /// <param name="reference">Additional information based on location chosen - For example, for Retail, it is the User Name, if Terminal, it is the Terminal Name  </param>
        /// <param name="amount">Total amount for the transaction</param>
        /// <param name="printProductDetails">Indicates whether the product information has to be printed</param>
        /// <param name="printCostCentreDetails">Indicates whether the cost centre information has to be printed</param>
        /// <param name="printDepartmentDetails">Indicates whether the department information has to be printed</param>
        /// <param name="eventLogDetail">The event log which records all the transactions</param>
        /// <param name="cultureString">Culture for creating the reading</param>
        /// <param name="dateFormat">Date Format</param>
        /// <param name="printSaleDetails">Indicates whether the sales information has to be printed</param>
        /// <param name="printPaymentDetails">Indicates whether the payment information has to be printed</param>
        /// <param name="showReadings">Indicates whether we want to create a snapshot</param>
        /// <param name="totals">List of Counted Totals</param>
        /// <param name="minutesForCleanup">Number of minutes allowed for cleanup</param>
        /// <returns>Reading Id</returns>
        int GenerateZReading(
                   string userId,
        string userName,
        int pcId,
        int? locationInd,
        string siteId,
        string reference,
        decimal amount,
        bool printProductDetails,
        bool printCostCentreDetails,
        bool printDepartmentDetails,
        out string eventLogDetail,
        string cultureString = "en-GB",
        string dateFormat = "dd/MM/yyyy HH:mm",
        bool printSaleDetails = false,
        bool printPaymentDetails = false,
        bool showReadings = false,
        bool isBlind = false,
        List<CountedTotal> totals = null,
        int minutesForCleanup = 30,
        bool printCashless = false
            );

        /// <summary>
        /// This method generates a user shift reading.
        /// </summary>
        /// <param name="userId">User Identifier</param>
        /// <param name="userName">User Name</param>
        /// <param name="pcId">PC Identifier</param>
        /// <param name="locationInd">The name of the location where the sales was created - Retail or Terminal</param>
        /// <param name="siteId">Site Identifier</param>
        /// <param name="reference">Additional information based on location chosen - For example, for Retail, it is the User Name, if Terminal, it is the Terminal Name  </param>
        /// <param name="amount">Total amount for the transaction</param>
        /// <param name="printProductDetails">Indicates whether the product information has to be printed</param>
        /// <param name="printCostCentreDetails">Indicates whether the cost centre information has to be printed</param>
        /// <param name="printDepartmentDetails">Indicates whether the department information has to be printed</param>
        /// <param name="eventLogDetail">The event log which records all the transactions</param>
        /// <param name="cultureString">Culture for creating the reading</param>
        /// <param name="dateFormat">Date Format</param>
        /// <param name="printSaleDetails">Indicates whether the sales information has to be printed</param>
        /// <param name="printPaymentDetails">Indicates whether the payment information has to be printed</param>
        /// <param name="showReadings">Indicates whether we want to create a snapshot</param>
        /// <param name="totals">List of Counted Totals</param>
        /// <param name="minutesForCleanup">Number of minutes allowed for cleanup</param>
        /// <returns>Reading Id</returns>
        int GenerateUserShiftReading(
                   string userId,
        string userName,
        int pcId,
        int? locationInd,
        string siteId,
        string reference,
        decimal amount,
        bool printProductDetails,
        bool printCostCentreDetails,
        bool printDepartmentDetails,
        out string eventLogDetail,
        string forUserId,
        string cultureString = "en-GB",
        string dateFormat = "dd/MM/yyyy HH:mm",
        bool printSaleDetails = false,
        bool printPaymentDetails = false,
        bool showReadings = false,
        bool isBlind = false,
        List<CountedTotal> totals = null,
        int minutesForCleanup = 30,
        bool printCashless = false
            );

        /// <summary>
        /// This method generates a terminal reading.
        /// </summary>
        /// <param name="userId">User Identifier</param>
        /// <param name="userName">User Name</param>
        /// <param name="pcId">PC Identifier</param>
        /// <param name="locationInd">The name of the location where the sales was created - Retail or Terminal</param>
        /// <param name="siteId">Site Identifier</param>
        /// <param name="reference">Additional information based on location chosen - For example, for Retail, it is the User Name, if Terminal, it is the Terminal Name  </param>
        /// <param name="amount">Total amount for the transaction</param>
        /// <param name="printProductDetails">Indicates whether the product information has to be printed</param>
        /// <param name="printCostCentreDetails">Indicates whether the cost centre information has to be printed</param>
        /// <param name="printDepartmentDetails">Indicates whether the department information has to be printed</param>
        /// <param name="eventLogDetail">The event log which records all the transactions</param>
        /// <param name="cultureString">Culture for creating the reading</param>
        /// <param name="dateFormat">Date Format</param>
        /// <param name="printSaleDetails">Indicates whether the sales information has to be printed</param>
        /// <param name="printPaymentDetails">Indicates whether the payment information has to be printed</param>
        /// <param name="showReadings">Indicates whether we want to create a snapshot</param>
        /// <param name="totals">List of Counted Totals</param>
        /// <param name="minutesForCleanup">Number of minutes allowed for cleanup</param>
        /// <returns>Reading Id</returns>
        int GenerateTerminalReading(
                    string userId,
        string userName,
        int pcId,
        int? locationInd,
        string siteId,
        string reference,
        decimal amount,
        bool printProductDetails,
        bool printCostCentreDetails,
        bool printDepartmentDetails,
        out string eventLogDetail,
        string forUserId,
        int? forPCId = null,
        string cultureString = "en-GB",
        string dateFormat = "dd/MM/yyyy HH:mm",
        bool printSaleDetails = false,
        bool printPaymentDetails = false,
        bool showReadings = false,
        bool isBlind = false,
        List<CountedTotal> totals = null,
        int minutesForCleanup = 30,
        bool printCashless = false
            );

        /// <summary>
        /// This method generates a reading of the given type.
        /// </summary>
        /// <param name="userId">User Identifier</param>
        /// <param name="userName">User Name</param>
        /// <param name="pcId">PC Identifier</param>
        /// <param name="locationInd">The name of the location where the sales was created - Retail or Terminal</param>
        /// <param name="siteId">Site Identifier</param>
        /// <param name="reference">Additional information based on location chosen - For example, for Retail, it is the User Name, if Terminal, it is the Terminal Name  </param>
        /// <param name="amount">Total amount for the transaction</param>
        /// <param name="printProductDetails">Indicates whether the product information has to be printed</param>
        /// <param name="printCostCentreDetails">Indicates whether the cost centre information has to be printed</param>
        /// <param name="printDepartmentDetails">Indicates whether the department information has to be printed</param>
        /// <param name="eventLogDetail">The event log which records all the transactions</param>
        /// <param name="cultureString">Culture for creating the reading</param>
        /// <param name="dateFormat">Date Format</param>
        /// <param name="printSaleDetails">Indicates whether the sales information has to be printed</param>
        /// <param name="printPaymentDetails">Indicates whether the payment information has to be printed</param>
        /// <param name="showReadings">Indicates whether we want to create a snapshot</param>
        /// <param name="countedTotals">List of Counted Totals</param>
        /// <returns>Reading Id</returns>
        int GenerateReading(
        ReadingType type,
        string cultureString,
        string siteId,
        int? locationInd,
        string userId,
        string userName,
        int pcId,
        string dateFormat,
        string reference,
        bool printProductDetails,
        bool printDepartmentDetails,
        bool printCostCentreDetails,
        decimal amount,
        out string eventLogDetail,
        string forUserId = "",
        int? forPCId = null,
        bool printSaleDetails = false,
        bool printPaymentDetails = false,
        bool showReadings = false,
        bool isBlind = false,
        List<CountedTotal> countedTotals = null,
        bool printCashless = false
            );

        /// <summary>
        /// This method returns the last clear down time
        /// </summary>
        /// <returns>returns DateTime </returns>
        DateTime CurrentTime { get; set; }

        /// <summary>
        /// Remove Record Lock of a Reading
        /// </summary>
        /// <param name="siteId"></param>
        void RemoveRecordLock(string siteId);

        /// <summary>
        /// Remove Record Lock of a Reading
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="userId"></param>
        void RemoveRecordLock(string siteId, string userId);


        /// <summary>
        /// Remove Record Lock of a Reading
        /// </summary>
        /// <param name="siteId"></param>
        /// <param name="pcId"></param>
        void RemoveRecordLock(string siteId, int pcId);

        /// <summary>
        /// Reading lookups and removal by reading id. lastNoOfDays bounds the archived search.
        /// </summary>
        Data.DataEntities.Readings GetReading(int readingId);
        List<MeldaRen.Core.Data.DataEntities.Readings> GetArchivedReading(int lastNoOfDays, string siteId, bool isBlind = false);
        void DeleteReading(int readingId);

        /// <summary>
        /// Data layer this object reads and writes through. It can be swapped through the setter.
        /// </summary>
        IPOSReadingsData POSReadingsData
        {
            get;
            set;
        }

        /// <summary>
        /// This method will mark a final reading
        /// </summary>
        /// <param name="readingId">Reading ID of the final reading</param>
        void MarkFinalReading(int readingId);

        /// <summary>
        /// This method clears any baskets whose timestamps is older than the EOD date time
        /// </summary>
        /// <param name="siteId">Site ID</param>
        void ClearBasketContentsAtEOD(string siteId);

        /// <summary>
        /// Returns the details of a reading by using the Reading Identifier
        /// This method is also used to create the details of the receipt for this reading
        /// The ReadingDetailDatabase object updates the receipt based on the type of the reading
        /// If it is either a 'X' or 'Z' reading, the receipt is generated for non-blind print outs
        /// If it is a blind reading, then the totals are not displayed, instead are captures manually and a reading shift 
        /// is created as 'F'
        /// </summary>
        /// <param name="readingId"></param>
        /// <returns></returns>
        string GetReadingDetailsForPrinting(int readingId, bool isBlind = false);



        /// <summary>
        /// This method determines whether it is Ok to create a ZReading
        /// </summary>
        /// <param name="startTime">The start time chosen</param>
        /// <param name="endTime">The end time chosen</param>
        /// <returns>bool value</returns>
        bool IsZReadingAllowed(DateTime startTime, DateTime endTime);

        /// <summary>
        /// This method determines whether it is already been completed for the given timestamp
        /// </summary>
        /// <param name="startTime">The start time chosen</param>
        /// <param name="endTime">The end time chosen</param>
        /// <param name="siteId">Site ID - in case of a master site, this should be passed as empty</param>
        /// <param name="slotTime">The slot time - The slot time would be working on 30 min default basis, i.e., if
        /// 11:30 AM is the opening time, we will work it out as 10:00 AM, slot time 1 (because it is 1.5 * 30 minutes)
        /// 10:30 AM, slot time 2
        /// 11:00 AM, slot time 3, etc</param>
        /// <returns>bool value</returns>
        bool HasZReadingBeenAlreadyDone(DateTime startTime, DateTime endTime, string siteId, out DateTime slotTime);

        /// <summary>
        /// This method returns the slot time - In case of Master site, only End time is relevant, so start time does not have to be set
        /// In case of normal sites we would need to do a manipulation of minutes
        /// </summary>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        void GetSlotTime(ref DateTime startTime, ref DateTime endTime);
    }

}
