/*
 * Reads and writes POS readings and their detail lines through stored procedures. Each method
 * follows the same pattern: it clears the base object's parameter set, adds its inputs, runs one
 * procedure and maps the first row or table through a map class. The IsBlind flag on the instance
 * is sent with detail reads, archive reads and inserts, so it must be set before those calls to
 * take effect. InsertReading writes the reading header and, when IsBlind is set, immediately calls
 * InsertReadingDetail to add a single placeholder line for the new reading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Data.Map;
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Inherits parameter handling and command execution from BaseDataObject, so every query here
    /// shares that instance's parameter collection.
    /// </summary>
    public class POSReadings : BaseDataObject, IPOSReadingsData
    {
        /// <summary>
        /// Indicates if reports to be generated are Blind or not
        /// </summary>
        public bool IsBlind { get; set; }

        /// <summary>
        /// IsBlind starts false, so reads and inserts are non-blind until a caller sets the
        /// property.
        /// </summary>
        public POSReadings() { IsBlind = false; }

        /// <summary>
        /// Connection details are passed unchanged to the base class; IsBlind is reset to false as
        /// in the parameterless constructor.
        /// </summary>
        public POSReadings(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName) { IsBlind = false; }
        
        /// <summary>
        /// Gets last POS Reading's Date
        /// </summary>
        /// <returns></returns>
        public LastPOSReadingDate GetLastPOSReadingDate(string siteId)
        {
            LastPOSReadingDate readingDate = null;

            // Clears parameters left by any earlier call on this instance so they are not sent
            // again with this procedure.
            ResetParameters();

            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);

            // The procedure returns up to two tables: the first holds the last reading, the second
            // holds the database's current date and time.
            var dataSet = ExecuteDataSet("GCUSP_GetLastPOSReadingDate");
            if (dataSet != null && dataSet.Tables != null && dataSet.Tables.Count > 0)
            {
                var dt = dataSet.Tables[0];
                if (dt != null && dt.Rows.Count > 0)
                {
                    // Only the first row is mapped; any further rows are ignored.
                    readingDate = LastPOSReadingDateMap.Map(dt.Rows[0]);
                }

                // The second table is optional, and its value is kept only when a reading was
                // found in the first table; otherwise the method still returns null.
                if (dataSet.Tables.Count > 1)
                {
                    var dt1 = dataSet.Tables[1];
                    if (dt1 != null && dt1.Rows.Count > 0)
                    {
                        if (readingDate != null)
                        {
                            // The server time is parsed from the column's string form, so the
                            // conversion follows the current culture's date format.
                            readingDate.TodaysDBDateTime =
                                Convert.ToDateTime(dt1.Rows[0]["TodaysDateTime"].ToString());
                        }
                    }
                }
            }

            return readingDate;
        }

        /// <summary>
        /// Gets last Z POS Reading's Date
        /// </summary>
        /// <returns></returns>
        public LastPOSReadingDate GetLastPOSZReadingDate(string siteId)
        {
            LastPOSReadingDate readingDate = null;

            ResetParameters();

            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);

            // Unlike the method above, only a single table is read and TodaysDBDateTime is left
            // unset.
            var dt = ExecuteDataTable("GCUSP_GetLastPOSZReadingDate", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                readingDate = LastPOSReadingDateMap.Map(dt.Rows[0]);
            }

            return readingDate;
        }

        /// <summary>
        /// Gets last POS User Shift Reading's Date
        /// </summary>
        /// <returns></returns>
        public LastPOSReadingDate GetLastPOSUserShiftReadingDate(string siteId, string userId)
        {
            LastPOSReadingDate readingDate = null;

            ResetParameters();

            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            SetInputParameter("@UserID", SqlDbType.NVarChar, userId);

            var dt = ExecuteDataTable("GCUSP_GetLastPOSUserShiftReadingDate", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                readingDate = LastPOSReadingDateMap.Map(dt.Rows[0]);
            }

            return readingDate;
        }

        /// <summary>
        /// Gets last POS Terminal Reading's Date
        /// </summary>
        /// <returns></returns>
        public LastPOSReadingDate GetLastPOSTerminalReadingDate(string siteId, int? PcId=null)
        {
            LastPOSReadingDate readingDate = null;

            ResetParameters();

            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            // PcId is always added, even when null, whereas the invoice and receipt queries below
            // add their optional inputs only when present.
            SetInputParameter("@PcID", SqlDbType.Int, PcId);
            var dt = ExecuteDataTable("GCUSP_GetLastPOSTerminalReadingDate", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                readingDate = LastPOSReadingDateMap.Map(dt.Rows[0]);
            }

            return readingDate;
        }

        /// <summary>
        /// Gets sales invoices for POS Reading
        /// </summary>
        /// <returns></returns>
        public List<SalesInvoicesForPOSReading> GetSalesInvoicesForPOSReading(string siteId, int? pcId, string userId, int? locationInd, DateTime startDate, DateTime? endDate)
        {
            List<SalesInvoicesForPOSReading> lst = null;

            ResetParameters();

            SetInputParameter("@siSiteID", SqlDbType.NVarChar, siteId);
            SetInputParameter("@siPCID", SqlDbType.Int, pcId);
            SetInputParameter("@nvUserID", SqlDbType.NVarChar, userId);
            // locationInd and endDate are left out of the parameter set entirely when null rather
            // than being sent as null values.
            if (locationInd.HasValue)
            {
                SetInputParameter("@tiLocationInd", SqlDbType.Int, locationInd.Value);
            }
            SetInputParameter("@dStartDate", SqlDbType.DateTime, startDate);
            if(endDate.HasValue)
            {
                SetInputParameter("@dEndDate", SqlDbType.DateTime, endDate.Value);
            }

            // Returns null rather than an empty list when the procedure yields no rows, so callers
            // must check for null.
            DataTable dt = ExecuteDataTable("GCUSP_GetSalesInvoicesForPOSReading", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                lst = SalesInvoicesForPOSReadingMap.Map(dt);
            }

            return lst;
        }

        /// <summary>
        /// Process Sales Receipts for POS Reading
        /// </summary>
        /// <returns></returns>
        public List<ProcessSalesReceiptsForPOSReading> ProcessSalesReceiptsForPOSReading(string siteId, int? pcId, string userId, int? locationInd, DateTime startDate, DateTime? endDate)
        {
            List<ProcessSalesReceiptsForPOSReading> lst = null;

            ResetParameters();

            SetInputParameter("@siSiteID", SqlDbType.NVarChar, siteId);
            SetInputParameter("@siPCID", SqlDbType.Int, pcId);
            SetInputParameter("@nvUserID", SqlDbType.NVarChar, userId);
            if (locationInd.HasValue)
            {
                SetInputParameter("@tiLocationInd", SqlDbType.Int, locationInd.Value);
            }
            SetInputParameter("@dStartDate", SqlDbType.DateTime, startDate);
            if(endDate.HasValue)
            {
                SetInputParameter("@dEndDate", SqlDbType.DateTime, endDate.Value);
            }

            // The procedure name differs from the method name; the same six inputs as the invoice
            // query are sent.
            DataTable dt = ExecuteDataTable("GCUSP_ProcessSalesReceipts", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                lst = ProcessSalesReceiptsForPOSReadingMap.Map(dt);
            }

            return lst;
        }

        public List<ReadingDetails> GetReadingDetails(int readingId)
        {
            List<ReadingDetails> lst = null;

            ResetParameters();

            SetInputParameter("@ReadingId", SqlDbType.Int, readingId);
            // Whether the details come back in blind form depends on the instance's IsBlind flag
            // at call time, sent as 1 or 0.
            SetInputParameter("@IsBlind", SqlDbType.Bit, IsBlind ? 1 : 0);

            DataTable dt = ExecuteDataTable("GCUSP_GetReadingDetails", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                lst = ReadingDetailsMap.Map(dt);
            }

            return lst;
        }

        public Readings GetReading(int readingId)
        {
            // Stays null when the reading id matches no row.
            Readings objReading = null;

            ResetParameters();

            SetInputParameter("@ReadingId", SqlDbType.Int, readingId);

            DataTable dt = ExecuteDataTable("GCUSP_GetReading", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                objReading = ReadingDetailsMap.MapReading(dt.Rows[0]);
            }

            return objReading;
        }

        public List<Readings> GetArchivedReading(int lastNoOfDays, string siteId)
        {
            // Starts as an empty list, so an empty result returns an empty list rather than null,
            // unlike GetReadingDetails.
            List<Readings> lstReadings = new List<Readings>();

            Readings objReading = null;

            ResetParameters();

            SetInputParameter("@LastNoOfDays", SqlDbType.Int, lastNoOfDays);
            SetInputParameter("@SiteId", SqlDbType.VarChar, siteId);
            SetInputParameter("@IsBlind", SqlDbType.VarChar, IsBlind ? 1 : 0);

            DataTable dt = ExecuteDataTable("GCUSP_GetArchivedReading", CommandType.StoredProcedure);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                {
                    // Every returned row is mapped in order with the same row mapper as
                    // GetReading.
                    objReading = ReadingDetailsMap.MapReading(row);
                    lstReadings.Add(objReading);
                }

            }

            return lstReadings;
        }

        /// <summary>
        /// Deletes POS Reading
        /// </summary>
        /// <param name="readingId"></param>
        public void DeleteReading(int readingId)
        {
            ResetParameters();
            SetInputParameter("@ReadingId", SqlDbType.Int, readingId);
            ExecuteNonQuery("GCUSP_DeleteReading");
        }

        public void MarkFinalReading(int readingId)
        {
            ResetParameters();
            SetInputParameter("@ReadingId", SqlDbType.Int, readingId);
            ExecuteNonQuery("GCUSP_MarkFinalReading");
        }

        public int InsertReading(string userId, string siteId, int readingType, string reference, int pcId, string forUserId = null, int? forPCID = null, bool isFinal = false, int? nextReadingId = null)
        {
            // Returned unchanged as -1 when the procedure yields no scalar or DBNull, signalling
            // that no reading id was produced.
            int result = -1;

            ResetParameters();
            SetInputParameter("@UserID", SqlDbType.NVarChar, userId);
            SetInputParameter("@SiteID", SqlDbType.NVarChar, siteId);
            SetInputParameter("@ReadingType", SqlDbType.Int, readingType);
            SetInputParameter("@Reference", SqlDbType.NVarChar, reference);
            SetInputParameter("@PCID", SqlDbType.Int, pcId);
            SetInputParameter("@IsBlind", SqlDbType.Bit, IsBlind ? 1 : 0);
            // nextReadingId is always added, even when null.
            SetInputParameter("@NextReadingId", SqlDbType.Int, nextReadingId);
            //if blind reading is true then @ForUserId and @ForPCID wont be used
            if (!string.IsNullOrEmpty(forUserId)) SetInputParameter("@ForUserId", SqlDbType.NVarChar, forUserId);
            // The ForUserId and ForPCID inputs are added only when supplied; an empty forUserId
            // counts as not supplied.
            if (forPCID.HasValue) SetInputParameter("@ForPCID", SqlDbType.Int, forPCID);
            // @IsFinal is sent for every reading type except 2; for example, readingType 2 with
            // isFinal true sends no @IsFinal at all.
            if (readingType!=2) SetInputParameter("@IsFinal", SqlDbType.Bit, isFinal);

            object objResult = ExecuteScalar("GCUSP_InsertReading");
            if (objResult != null && objResult != DBNull.Value)
            {
                // The scalar is the new reading's id and becomes the method's return value.
                result = Convert.ToInt32(objResult);
                if(IsBlind)
                {
                    //Insert sentence for blind reading
                    const int sequenceId = 1;
                    // InsertReadingDetail resets parameters again, which is why it runs only after
                    // the insert's scalar has been read. The placeholder is stored with sequence
                    // 1, value 0 and overIsBlindFlag true, so the line itself is saved with
                    // IsBlind 0 and can be shown to a blind viewer.
                    InsertReadingDetail(result, sequenceId, "Your permissions do not allow you to view the content.", "Your permissions do not allow you to view the content.", 0.0M, true, false);
                }
            }

            return result;
        }

        /// <summary>
        /// Writes one detail line for an existing reading; sequenceId sets the line's position
        /// among that reading's lines.
        /// </summary>
        public void InsertReadingDetail(int readingId, int sequenceId, string printLine, string description, decimal value, bool overIsBlindFlag = false, bool showInRestrictedView=false)
        {
            ResetParameters();

            SetInputParameter("@ReadingID", SqlDbType.Int, readingId);
            SetInputParameter("@SequenceID", SqlDbType.Int, sequenceId);
            SetInputParameter("@PrintLine", SqlDbType.NVarChar, printLine);
            SetInputParameter("@Description", SqlDbType.NVarChar, description);
            SetInputParameter("@Value", SqlDbType.Decimal, value);
            SetInputParameter("@ShowInRestrictedView", SqlDbType.Bit, showInRestrictedView ? 1 : 0);
            // When overIsBlindFlag is true, @IsBlind is forced to 0 whatever the instance flag
            // says; otherwise the instance's IsBlind value is used.
            if (overIsBlindFlag)
            {
                //Do not get blindFlag from object
                SetInputParameter("@IsBlind", SqlDbType.Bit,0);
            }
            else
            {
                //Get blindFlag from object
                SetInputParameter("@IsBlind", SqlDbType.Bit,IsBlind ? 1 : 0);
            }

            ExecuteNonQuery("GCUSP_InsertReadingDetail");
        }

        /// <summary>
        /// Returns true whenever ExecuteNonQuery completes without throwing; no row count or result
        /// is checked.
        /// </summary>
        public bool UpdateReadingDetails(int id, string details)
        {
            ResetParameters();
            SetInputParameter("@ReadingId", SqlDbType.Int, id);
            SetInputParameter("@Details", SqlDbType.NVarChar, details);
            ExecuteNonQuery("GCUSP_UpdateReadingsDetails");
            return true;
        }

        /// <summary>
        /// Only startDateTime is required; each other filter is added only when it has a value, and
        /// empty userId or siteId strings are treated the same as null.
        /// </summary>
        public List<Readings> GetReadings(DateTime startDateTime, DateTime? endDateTime, int? readingType, string userId, string siteId, int? PCID)
        {
            ResetParameters();
            List<Readings> objList = new List<Readings>();
            SetInputParameter("@StartDateTime", SqlDbType.DateTime, startDateTime);
            if (endDateTime.HasValue)
            {
                SetInputParameter("@EndDateTime", SqlDbType.DateTime, endDateTime.Value);
            }
            if (readingType.HasValue)
                SetInputParameter("@ReadingType", SqlDbType.Int, readingType.Value);
            if (!string.IsNullOrEmpty(userId))
                SetInputParameter("@UserId", SqlDbType.NVarChar, userId);
            if (!string.IsNullOrEmpty(siteId))
                SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);
            if (PCID.HasValue)
                SetInputParameter("@PCID", SqlDbType.Int, PCID.Value);

            DataTable objData = ExecuteDataTable("GCUSP_GetReadings", CommandType.StoredProcedure);

            // Each returned row is mapped with the same reading mapper used by GetReading and
            // GetArchivedReading.
            foreach (DataRow row in objData.Rows)
            {
                objList.Add(ReadingDetailsMap.MapReading(row));
            }
            return objList;
        }

        /// <summary>
        /// Sends only the site id; the procedure named here acts on basket contents for that site.
        /// </summary>
        public void ClearBasketContentsAtEOD(string siteId)
        {
            ResetParameters();
            SetInputParameter("@SiteId", SqlDbType.NVarChar, siteId);
            ExecuteNonQuery("GCUSP_ClearBasketContentAtEOD");
        }
    }
}
