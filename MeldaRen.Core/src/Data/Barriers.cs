/*
 * Loads the configuration of the entry points (barriers) for one device number and turns each
 * result row into a BarrierDetails object. Retrieve builds a "!S" prefix from the number and
 * passes it to the GCUSP_GetEntryPointsByPrefix stored procedure through the inherited parameter
 * and execution helpers. It then reads every column by the column-name constants declared at the
 * top of the class. Most indicator columns are converted to booleans or cast to the
 * EntrypointResponse enum. The result holds one entry per row and is empty when no row matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

// ReSharper disable once CheckNamespace
namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Class for retrieving barrier details
    /// </summary>
    internal class Barriers : BaseDataObject
    {
        #region Field definition

        /// <summary>
        /// Each constant is the exact column name looked up on the stored procedure's result set,
        /// so changing one breaks the matching reader lookup in Retrieve.
        /// </summary>
        public const string BookingEndingSoundFileName = "BookingEndingSoundFileName";
        public const string BookingsExitSwipeGracePeriod = "BookingsExitSwipeGracePeriod";
        public const string BookingsSwipeGracePeriod = "BookingsSwipeGracePeriod";
        public const string CheckInfringementsInd = "CheckInfringementsInd";
        public const string Description = "Description";
        public const string DisplayFullScreenMugshotInd = "DisplayFullScreenMugshotInd";
        public const string DisplayPOSInd = "DisplayPOSInd";
        public const string DisplayReceptionInd = "DisplayReceptionInd";
        public const string DoormanCode = "DoormanCode";
        public const string DuplicateSwipeDuration = "DuplicateSwipeDuration";
        public const string DuplicateSwipeScope = "DuplicateSwipeScope";
        public const string EntryAllowedSoundFileName = "EntryAllowedSoundFileName";
        public const string EntryDeniedSoundFileName = "EntryDeniedSoundFileName";
        public const string EntryInfPLSoundFileName = "EntryInfPLSoundFileName";
        public const string EquipmentLocationID = "EquipmentLocationID";
        public const string ExitPointInd = "ExitPointInd";
        public const string ExpiredSubscriptionsInd = "ExpiredSubscriptionsInd";
        public const string ID = "ID";
        public const string InvalidEntryTimeInd = "InvalidEntryTimeInd";
        public const string Kwik440DoorOpenTime = "Kwik440DoorOpenTime";
        public const string Kwik440Ind = "Kwik440Ind";
        public const string Kwik440SlaveNo = "Kwik440SlaveNo";
        public const string MessagesInd = "MessagesInd";
        public const string MessagesOfficeInd = "MessagesOfficeInd";
        public const string NoSubscriptionsInd = "NoSubscriptionsInd";
        public const string OpenDoorsForDuplicateSwipes = "OpenDoorsForDuplicateSwipes";
        public const string PrimaryLinkUnpaidSalesInvoicesInd = "PrimaryLinkUnpaidSalesInvoicesInd";
        public const string RecordAttendanceInd = "RecordAttendanceInd";
        public const string RestrictedProductInd = "RestrictedProductInd";
        public const string RestrictedSitesInd = "RestrictedSitesInd";
        public const string RestrictedSubscriptionsInd = "RestrictedSubscriptionsInd";
        public const string SiteID = "SiteID";
        public const string SwipeDecoderPrefix = "SwipeDecoderPrefix";
        public const string UnpaidSalesInvoicesInd = "UnpaidSalesInvoicesInd";

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="Barriers" /> class.
        /// </summary>
        /// <param name="dbName">Name of the database.</param>
        /// <param name="serverName">Name of the server.</param>
        public Barriers(string dbName, string serverName)
            : base(dbName, serverName)
        { }



        /// <summary>
        /// Retrieves the specified device prefix.
        /// </summary>
        /// <param name="devicePrefix">The device prefix.</param>
        /// <returns></returns>
        public List<BarrierDetails> Retrieve(int devicePrefix)
        {
            // The number is padded to two digits, e.g. 7 gives "!S07" and 12 gives "!S12". Any
            // value below 10 takes the padding branch, so -1 gives "!S0-1".
            string prefix = "!S";
            if (devicePrefix < 10)
            {
                prefix = prefix + "0" + devicePrefix;
            }
            else
            {
                prefix = prefix + devicePrefix;
            }



            // The prefix is bound as the @Prefix NVarChar(15) argument, then the procedure runs
            // and hands back an open reader that this method closes itself.
            SetInputParameter("@Prefix", SqlDbType.NVarChar, 15, prefix);
            SqlDataReader reader = ExecuteStoredProc("GCUSP_GetEntryPointsByPrefix");
            List<BarrierDetails> lstbarrierDetails = new List<BarrierDetails>();
            // Convert.ToBoolean and Convert.ToByte throw on DBNull, so those columns must hold
            // values; Convert.ToString turns DBNull into an empty string.
            while (reader.Read())
            {
                BarrierDetails lstObj = new BarrierDetails();
                lstObj.BookingEndingSoundFileName = Convert.ToString(reader[BookingEndingSoundFileName]);
                // The grace period, duplicate-swipe duration and scope, and doorman code are read
                // through the inherited GetValue helper by column name, typed as int or byte,
                // instead of through Convert.
                lstObj.BookingSwipeGracePeriod = GetValue<int>(BookingsSwipeGracePeriod, reader);
                // The CheckInfringementsInd value is stored into IgnoreInfringements as read, with
                // no negation.
                lstObj.IgnoreInfringements = Convert.ToBoolean(reader[CheckInfringementsInd]);
                lstObj.Description = Convert.ToString(reader[Description]);
                lstObj.DisplayFullScreenMugshotInd = Convert.ToBoolean(reader[DisplayFullScreenMugshotInd]);
                lstObj.DisplayPOSInd = Convert.ToBoolean(reader[DisplayPOSInd]);
                lstObj.DisplayReceptionInd = Convert.ToBoolean(reader[DisplayReceptionInd]);
                lstObj.DuplicateSwipeDuration = GetValue<int>(DuplicateSwipeDuration, reader);
                lstObj.DuplicateSwipeScope = GetValue<byte>(DuplicateSwipeScope, reader);
                lstObj.EntryAllowedSoundFileName = Convert.ToString(reader[EntryAllowedSoundFileName]);
                lstObj.EntryDeniedSoundFileName = Convert.ToString(reader[EntryDeniedSoundFileName]);
                lstObj.EntryInfPLSoundFileName = Convert.ToString(reader[EntryInfPLSoundFileName]);
                lstObj.EquipmentLocationId = Convert.ToString(reader[EquipmentLocationID]);
                // Byte indicator columns are cast straight to EntrypointResponse, so the stored
                // numbers must match that enum's values; a byte with no matching member still
                // casts without error.
                lstObj.ExpiredSubscriptionInd = (EntrypointResponse)Convert.ToByte(reader[ExpiredSubscriptionsInd]);
                lstObj.EntryPointId = Convert.ToString(reader[ID]);
                lstObj.InvalidEntryTimeInd = (EntrypointResponse)Convert.ToByte(reader[InvalidEntryTimeInd]);
                lstObj.SwipeDecoderPrefix = Convert.ToString(reader[SwipeDecoderPrefix]);
                // Kwik440Ind chooses the BarrierDevice enum member the same way, by a direct cast
                // of its byte.
                lstObj.BarrierDevice = (BarrierDevice)Convert.ToByte(reader[Kwik440Ind]);
                // The slave number is read as a byte (0–255), so CrcSlaveNo ends up in 1–256, e.g.
                // a stored 0 becomes 1 and a stored 3 becomes 4.
                int slaveNum = Convert.ToByte(reader[Kwik440SlaveNo]);
                slaveNum++; //this plus one is so what we store in the database is what the hardware sees as the slave no
                lstObj.CrcSlaveNo = slaveNum;
                lstObj.CrcDoorOpenTime = Convert.ToByte(reader[Kwik440DoorOpenTime]);
                lstObj.DoormanCode = GetValue<byte>(DoormanCode, reader);
                lstObj.MessagesInd = (EntrypointResponse)Convert.ToByte(reader[MessagesInd]);
                lstObj.MessagesOfficeInd = (EntrypointResponse)Convert.ToByte(reader[MessagesOfficeInd]);
                lstObj.NoSubscriptionInd = (EntrypointResponse)Convert.ToByte(reader[NoSubscriptionsInd]);
                lstObj.OpenDoorsForDuplicateSwipes = Convert.ToBoolean(reader[OpenDoorsForDuplicateSwipes]);
                lstObj.PrimaryLinkUnpaidSalesInvoices = (EntrypointResponse)Convert.ToByte(reader[PrimaryLinkUnpaidSalesInvoicesInd]);
                lstObj.RecordAttendance = Convert.ToBoolean(reader[RecordAttendanceInd]);
                lstObj.RestrictedProductInd = (EntrypointResponse)Convert.ToByte(reader[RestrictedProductInd]);
                lstObj.RestrictedSitesInd = (EntrypointResponse)Convert.ToByte(reader[RestrictedSitesInd]);
                lstObj.RestrictedSubscriptionInd = (EntrypointResponse)Convert.ToByte(reader[RestrictedSubscriptionsInd]);
                lstObj.SiteId = Convert.ToString(reader[SiteID]);
                lstObj.UnpaidSalesInvoicesInd = (EntrypointResponse)Convert.ToByte(reader[UnpaidSalesInvoicesInd]);
                // As a result, the same entry point gets a different DeviceId on every call to
                // Retrieve, so DeviceId cannot be used to match results across calls.
                lstObj.DeviceId = Guid.NewGuid().ToString(); //Since, I don;t have info from database, so everytime will be creating new Id
                lstObj.DataState = DataState.Loaded;
                lstbarrierDetails.Add(lstObj);
            }
            // The reader is closed explicitly because it is not wrapped in a using block; the list
            // is returned even when it is empty.
            reader.Close();
            return lstbarrierDetails;
        }


    }
}
