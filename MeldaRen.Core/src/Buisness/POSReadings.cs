/*
 * Builds POS till readings (X, Z, user shift and terminal) by pulling the sales invoices and
 * receipts since the last reading from an IPOSReadingsData store, then writing one reading record
 * plus a numbered run of printable detail rows for it. The Z, shift and terminal wrappers first
 * take a site record lock, then call GenerateReading through the This property, and release the
 * lock only if generation throws; X readings take no lock. GenerateReading works out where the
 * period starts and reserves a reading number from system configuration. It then inserts the
 * reading and writes each report section in a fixed order, compares entered and counted totals
 * with recorded payments, and finally stores a slash-separated event log summary on the reading.
 * The data store and the record lock store are created lazily and cached on the instance, so state
 * set on them, such as IsBlind, carries over between calls. The time-window helpers compare times
 * of day projected onto DateTime.MinValue through CurrentTime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MeldaRen.Core.Data;
using MeldaRen.Core.Data.DataEntities;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Errors;
using MeldaRen.Core.HelperClasses;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Business logic for POSReadings.
    /// </summary>
    public class POSReadings : IPOSReadings
    {
        /// <summary>
        /// Backing field for This. It stays null until This is first read, and the getter then
        /// fills it with this instance.
        /// </summary>
        private IPOSReadings _this;
        /// <summary>
        /// Connection settings kept from the SQL Server constructor and passed on unchanged when
        /// GetPOSReadingsData creates the data store. All of them remain null after the
        /// parameterless constructor.
        /// </summary>
        private string _dbName;
        private string _serverName;
        private string _userId;
        private string _password;
        private bool _useTrustedSecurity;
        private string _applicationName;
        /// <summary>
        /// Record lock store. It is public so a caller can supply one before use; when it is null,
        /// GetRecordLockData creates a Data.RecordLock on first need, and every lock call in this
        /// class then goes through that one object.
        /// </summary>
        public IRecordLock RecordLockData;
        /// <summary>
        /// Optional fixed time read by CurrentTime. Only its time-of-day part is ever used, so the
        /// date it carries makes no difference.
        /// </summary>
        private System.DateTime? _currentTime;

        /// <summary>
        /// Used to override the current time of day used by this class.
        /// </summary>
        /// <example>
        /// <code>IPOSReadings.CurrentTime = DateTime.Now;</code>
        /// </example>
        public System.DateTime CurrentTime
        {
            get
            {
                TimeSpan now;

                // A set override wins over the machine clock. Either way only the time of day is
                // kept, so a date in the override is ignored.
                if (this._currentTime.HasValue)
                {
                    now = this._currentTime.Value.TimeOfDay;
                }
                else
                {
                    now = DateTime.Now.TimeOfDay;
                }
                // Rebuilds the time on DateTime.MinValue's date from whole hours, minutes and
                // seconds, dropping fractions of a second: 14:35:20.750 becomes 0001-01-01
                // 14:35:20. Shift start and end values compared against it must carry the same
                // MinValue date for the comparisons to mean anything.
                DateTime defaultPCDateTime = System.DateTime.MinValue;
                defaultPCDateTime = defaultPCDateTime.AddHours(now.Hours);
                defaultPCDateTime = defaultPCDateTime.AddMinutes(now.Minutes);

                return defaultPCDateTime.AddSeconds(now.Seconds);
            }
            // Setting a value fixes the reported time of day for every later read. Nothing in this
            // class sets the override back to null.
            set { this._currentTime = value; }
        }

        /// <summary>
        /// Get and Set IPOSReadings.
        /// </summary>
        public IPOSReadings This
        {
            get
            {
                // A null backing field, whether never set or explicitly set to null, falls back to
                // this instance, so This never returns null.
                this._this = this._this ?? this;
                return this._this;
            }
            set
            {
                // Assigning another IPOSReadings redirects the GenerateReading calls made by the
                // X, Z, shift and terminal wrappers to that object. The locking in those wrappers
                // still runs here.
                this._this = value;
            }
        }

        /// <summary>
        /// IPOSReadingsData that this class is using.
        /// </summary>
        public IPOSReadingsData POSReadingsData { get; set; }

        /// <summary>
        /// Overrides the date/time printed on the reading.
        /// </summary>
        public DateTime? Now;

        /// <summary>
        /// Initializes a new instance of the POSReadings class.
        /// </summary>
        public POSReadings()
        {

            // Leaves every connection field null, so GetPOSReadingsData later builds the data
            // store with its parameterless constructor.
            Now = null;
        }

        /// <summary>
        /// Initializes a new instance of the POSReadings class for use with SQL Server.
        /// </summary>
        /// <param name="dbName">The name of database. Use null to use the server default.</param>
        /// <param name="serverName">The name of server.</param>
        /// <param name="userId">The user Id to connect to SQL Server or NTL segment of Active Directory. For example: DOMAIN/LDAPID</param>
        /// <param name="password">Password of the User.  Not used for NTL.</param>
        /// <param name="useTrustedSecurity">Whether NTL should be used or not.</param>
        /// <param name="applicationName">The name of the application that is connecting.</param>
        public POSReadings(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName)
        {
            // The values are only stored here. No connection is made until GetPOSReadingsData
            // first runs.
            _dbName = dbName;
            _serverName = serverName;
            _userId = userId;
            _password = password;
            _useTrustedSecurity = useTrustedSecurity;
            _applicationName = applicationName;
            // A null Now makes GenerateReading print the machine's current date and time on the
            // reading's Date/Time line.
            Now = null;
        }

        /// <summary>
        /// Get the POSReadingsData if it isn't set already.
        /// </summary>
        public IPOSReadingsData GetPOSReadingsData()
        {
            // A store assigned to POSReadingsData before the first call is kept. The store created
            // here is cached, so all later calls share one instance and any IsBlind value set on
            // it.
            if (POSReadingsData == null)
            {
                // An empty or null server name selects the parameterless data class. Any other
                // value passes all six stored settings to the SQL Server constructor, including a
                // null dbName.
                if (string.IsNullOrEmpty(_serverName))
                {
                    // Reached after the parameterless constructor, or when the SQL constructor was
                    // given no server name.
                    POSReadingsData = new MeldaRen.Core.Data.POSReadings();
                }
                else
                {
                    // The stored credentials and the trusted-security flag go to the data class
                    // exactly as the constructor received them.
                    POSReadingsData = new MeldaRen.Core.Data.POSReadings(_dbName, _serverName, _userId, _password, _useTrustedSecurity, _applicationName);
                }
            }
            return POSReadingsData;
        }

        /// <summary>
        /// Get the RecordLockData if it isn't set already.
        /// </summary>
        public IRecordLock GetRecordLockData()
        {
            // The object is created once and reused. The Generate*Reading and RemoveRecordLock
            // methods call this method before they use the RecordLockData field directly.
            if (RecordLockData == null)
            {
                RecordLockData = new Data.RecordLock();
            }
            return RecordLockData;
        }

        /// <summary>
        /// Does a Z Reading currently exist for the shift period?
        /// </summary>
        /// <param name="startTime">Start time of the shift period</param>
        /// <param name="endTime">End time of the shift period</param>
        /// <param name="siteId">The id of the site.</param>
        /// <param name="slotTime">The start time of the shift period</param>
        /// <returns>True if it has an existing Z Reading</returns>
        public bool HasZReadingBeenAlreadyDone(DateTime startTime, DateTime endTime, string siteId, out DateTime slotTime)
        {
            // Only the site's most recent Z reading is checked, not every Z reading that might
            // fall in the window.
            var posReadingsData = GetPOSReadingsData();
            LastPOSReadingDate lastZReading = posReadingsData.GetLastPOSZReadingDate(siteId);
            // With no Z reading at all for the site, none can be in the window. slotTime gets
            // DateTime.MinValue because an out parameter must be assigned on every path.
            if (lastZReading == null)
            {
                slotTime = DateTime.MinValue;
                return false;
            }
            // Turns the time-of-day arguments into real dates for the current shift before the
            // comparison. When GetSlotTime leaves them unchanged, they keep the dates they came
            // with, and the test below runs against those.
            GetSlotTime(ref startTime, ref endTime);
            // When a Z reading exists, slotTime is set to its end time, whether or not it falls
            // inside the window.
            slotTime = lastZReading.EDateTime;
            // The test is inclusive at both ends, so a Z reading ending exactly at the shift start
            // or end counts as done. For a 08:00–18:00 shift, a last Z reading ending today at
            // 18:00 returns true, while one ending yesterday at 18:00 returns false.
            return lastZReading.EDateTime >= startTime && lastZReading.EDateTime <= endTime;
        }


        /// <summary>
        /// Convert start and end times into actual DateTimes.
        /// </summary>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time. </param>
        public void GetSlotTime(ref DateTime startTime, ref DateTime endTime)
        {
            // A start later than the end marks a shift that crosses midnight, such as 22:00 to
            // 06:00. The comparisons with CurrentTime only line up when both arguments carry
            // DateTime.MinValue's date, as CurrentTime does.
            if (startTime > endTime)
            {
                // CurrentTime always falls within the first day after DateTime.MinValue, so this
                // branch runs whenever the current time of day is after the start. With a
                // 22:00–06:00 shift at 23:00, the window becomes today 22:00 to tomorrow 06:00.
                if (startTime < this.CurrentTime && this.CurrentTime < DateTime.MinValue.AddDays(1))
                {
                    //At midnight we should go from x hours yesterday til y hours today
                    startTime = DateTime.Today + startTime.TimeOfDay;
                    // Adding one day keeps endTime after startTime for the overnight window.
                    endTime = DateTime.Today.AddDays(1) + endTime.TimeOfDay;
                }
                else if (DateTime.MinValue < this.CurrentTime && this.CurrentTime < endTime)
                {
                    //This catches x hours yesterday til y hours today
                    startTime = DateTime.Today.AddDays(-1) + startTime.TimeOfDay;
                    // Reached in the early hours, before the end time: with 22:00–06:00 at 03:00,
                    // the window becomes yesterday 22:00 to today 06:00. Between the end and the
                    // start, for example at 12:00, neither branch runs and both arguments come
                    // back unchanged.
                    endTime = DateTime.Today + endTime.TimeOfDay;
                }
            }
            else
            {
                //shift takes place today
                startTime = DateTime.Today + startTime.TimeOfDay;
                // Same-day shift: both times move to today's date whatever the current time is, so
                // 08:00–18:00 becomes today 08:00 to today 18:00.
                endTime = DateTime.Today + endTime.TimeOfDay;
            }
        }

        /// <summary>
        /// Generates the XReading.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="pcId">The id of the pc.</param>
        /// <param name="locationInd">The location Ind of the site.</param>
        /// <param name="siteId">The id of the site.</param>
        /// <param name="reference">The reference of the X.</param>
        /// <param name="amount">The amount of stock in the till.</param>
        /// <param name="printProductDetails">Whether the product details should be printed.</param>
        /// <param name="printCostCentreDetails">Whether the cost centre details should be printed.</param>
        /// <param name="printDepartmentDetails">Whether the department details should be printed.</param>
        /// <param name="eventLogDetail">Event log detail.</param>
        /// <param name="cultureString">Culture string of currency.</param>
        /// <param name="dateFormat">How dates should be presented.</param>
        /// <param name="printSaleDetails">Whether the details of the sales should be printed.</param>
        /// <param name="printPaymentDetails">Whether the details of the payments should be printed.</param>
        /// <param name="showReadings">Whether the previous readings should be displayed.</param>
        /// <param name="isBlind">Whether the reading is locked down or from the backoffice.</param>
        /// <param name="totals">Counted totals of each payment method.</param>
        /// <param name="printCashless">Whether the cashless values should be printed.</param>
        /// <returns>The id of the X Reading.</returns>
        public int GenerateXReading(string userId, string userName, int pcId, int? locationInd, string siteId, string reference, decimal amount, bool printProductDetails, bool printCostCentreDetails,
                                     bool printDepartmentDetails, out string eventLogDetail, string cultureString = "en-GB", string dateFormat = "dd/MM/yyyy HH:mm",
                                     bool printSaleDetails = false, bool printPaymentDetails = false, bool showReadings = false, bool isBlind = false, List<CountedTotal> totals = null, bool printCashless = false)
        {
            // This method takes no record lock. It passes an empty forUserId, which
            // GenerateReading turns into null before the data queries, and leaves forPCId at its
            // default of null.
            return this.This.GenerateReading(ReadingType.XReading, cultureString, siteId, locationInd, userId, userName, pcId,
                                        dateFormat, reference, printProductDetails, printDepartmentDetails, printCostCentreDetails,
                                        amount, out eventLogDetail, "", printSaleDetails: printSaleDetails, printPaymentDetails: printPaymentDetails, showReadings: showReadings, isBlind: isBlind, countedTotals: totals, printCashless: printCashless);
        }

        /// <summary>
        /// Generates the ZReading.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="pcId">The id of the pc.</param>
        /// <param name="locationInd">The location Ind of the site.</param>
        /// <param name="siteId">The id of the site.</param>
        /// <param name="reference">The reference of the Z.</param>
        /// <param name="amount">The amount of stock in the till.</param>
        /// <param name="printProductDetails">Whether the product details should be printed.</param>
        /// <param name="printCostCentreDetails">Whether the cost centre details should be printed.</param>
        /// <param name="printDepartmentDetails">Whether the department details should be printed.</param>
        /// <param name="eventLogDetail">Event log detail.</param>
        /// <param name="cultureString">Culture string of currency.</param>
        /// <param name="dateFormat">How dates should be presented.</param>
        /// <param name="printSaleDetails">Whether the details of the sales should be printed.</param>
        /// <param name="printPaymentDetails">Whether the details of the payments should be printed.</param>
        /// <param name="showReadings">Whether the previous readings should be displayed.</param>
        /// <param name="isBlind">Whether the reading is locked down or from the backoffice.</param>
        /// <param name="totals">Counted totals of each payment method.</param>
        /// <param name="minutesForCleanup">How many minutes lock should last for.</param>
        /// <param name="printCashless">Whether the cashless values should be printed.</param>
        /// <returns>The id of the Z Reading.</returns>
        public int GenerateZReading(string userId, string userName, int pcId, int? locationInd, string siteId, string reference, decimal amount, bool printProductDetails, bool printCostCentreDetails,
                                     bool printDepartmentDetails, out string eventLogDetail, string cultureString = "en-GB", string dateFormat = "dd/MM/yyyy HH:mm",
                                     bool printSaleDetails = false, bool printPaymentDetails = false, bool showReadings = false, bool isBlind = false, List<CountedTotal> totals = null, int minutesForCleanup = 30, bool printCashless = false)
        {
            GetRecordLockData(); //ensure RecordLockProvider is instantiated

            // Takes one lock per site under the key "Z Reading", with minutesForCleanup passed to
            // the lock store. A false result refuses the reading before any data is read or
            // written.
            if (!RecordLockData.InsertRecordLockWithCleanup(siteId, "Z Reading", pcId, userId, minutesForCleanup))
            {
                throw new System.ApplicationException("Sorry, Z Reading is already in progress at this time for this site");
            }

            try
            {
                // Called through This so a substitute IPOSReadings can take over generation. On
                // success the lock is left in place; RemoveRecordLock(siteId) deletes it using the
                // same key.
                return this.This.GenerateReading(ReadingType.ZReading, cultureString, siteId, locationInd, userId, userName, pcId,
                                        dateFormat, reference, printProductDetails, printDepartmentDetails, printCostCentreDetails,
                                        amount, out eventLogDetail, "", printSaleDetails: printSaleDetails, printPaymentDetails: printPaymentDetails, showReadings: showReadings, isBlind: isBlind, countedTotals: totals, printCashless: printCashless);
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and the lock released, so the site is not
                // left blocked. A throw with no operand rethrows the same exception with its stack
                // trace.
                AppException.LogError("Error in GenerateZReading", ex);
                RecordLockData.DeleteRecordLock(siteId, "Z Reading");
                throw;
            }
        }

        /// <summary>
        /// Generates the users Shift Reading.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="pcId">The id of the pc.</param>
        /// <param name="locationInd">The location Ind of the site.</param>
        /// <param name="siteId">The id of the site.</param>
        /// <param name="reference">The reference of the reading.</param>
        /// <param name="amount">The amount of stock in the till.</param>
        /// <param name="printProductDetails">Whether the product details should be printed.</param>
        /// <param name="printCostCentreDetails">Whether the cost centre details should be printed.</param>
        /// <param name="printDepartmentDetails">Whether the department details should be printed.</param>
        /// <param name="eventLogDetail">Event log detail.</param>
        /// <param name="forUserId">The userId that the reading should be generated for.</param>
        /// <param name="cultureString">Culture string of currency.</param>
        /// <param name="dateFormat">How dates should be presented.</param>
        /// <param name="printSaleDetails">Whether the details of the sales should be printed.</param>
        /// <param name="printPaymentDetails">Whether the details of the payments should be printed.</param>
        /// <param name="showReadings">Whether the previous readings should be displayed.</param>
        /// <param name="isBlind">Whether the reading is locked down or from the backoffice.</param>
        /// <param name="totals">Counted totals of each payment method.</param>
        /// <param name="minutesForCleanup">How many minutes lock should last for.</param>
        /// <param name="printCashless">Whether the cashless values should be printed.</param>
        /// <returns>The id of the User Shift Reading.</returns>
        public int GenerateUserShiftReading(string userId, string userName, int pcId, int? locationInd, string siteId, string reference, decimal amount, bool printProductDetails, bool printCostCentreDetails,
                                             bool printDepartmentDetails, out string eventLogDetail, string forUserId, string cultureString = "en-GB", string dateFormat = "dd/MM/yyyy HH:mm",
                                             bool printSaleDetails = false, bool printPaymentDetails = false, bool showReadings = false, bool isBlind = false, List<CountedTotal> totals = null, int minutesForCleanup = 30, bool printCashless = false)
        {
            GetRecordLockData(); //ensure RecordLockProvider is instantiated

            // The lock key uses the operator's userId, not forUserId, so each operator holds one
            // shift-reading lock per site. RemoveRecordLock(siteId, userId) builds the same key;
            // for userId "U1" the key is "User Shift Reading:U1".
            if (!RecordLockData.InsertRecordLockWithCleanup(siteId, "User Shift Reading:" + userId, pcId, userId, minutesForCleanup))
            {
                throw new System.ApplicationException("Sorry, User Shift Reading is already in progress at this time for this user on this site");
            }

            try
            {
                // forUserId is passed through, so GenerateReading starts the period at that user's
                // last shift reading when it ends later than the site's last reading.
                return this.This.GenerateReading(ReadingType.ShiftReading, cultureString, siteId, locationInd, userId, userName, pcId,
                                        dateFormat, reference, printProductDetails, printDepartmentDetails, printCostCentreDetails,
                                        amount, out eventLogDetail, forUserId, printSaleDetails: printSaleDetails, printPaymentDetails: printPaymentDetails, showReadings: showReadings, isBlind: isBlind, countedTotals: totals, printCashless: printCashless);
            }
            catch (Exception ex)
            {
                // Deletes the same user-keyed lock taken above before rethrowing.
                AppException.LogError("Error in GenerateUserShiftReading", ex);
                RecordLockData.DeleteRecordLock(siteId, "User Shift Reading:" + userId);
                throw;
            }
        }

        /// <summary>
        /// Generates a terminals reading.
        /// </summary>
        /// <param name="userId">The id of the user.</param>
        /// <param name="userName">Name of the user.</param>
        /// <param name="pcId">The id of the pc.</param>
        /// <param name="locationInd">The location Ind of the site.</param>
        /// <param name="siteId">The id of the site.</param>
        /// <param name="reference">The reference of the reading.</param>
        /// <param name="amount">The amount of stock in the till.</param>
        /// <param name="printProductDetails">Whether the product details should be printed.</param>
        /// <param name="printCostCentreDetails">Whether the cost centre details should be printed.</param>
        /// <param name="printDepartmentDetails">Whether the department details should be printed.</param>
        /// <param name="eventLogDetail">Event log detail.</param>
        /// <param name="forUserId">The userId that the reading should be generated for.</param>
        /// <param name="forPCId">The pcId that the reading should be generated for.</param>
        /// <param name="cultureString">Culture string of currency.</param>
        /// <param name="dateFormat">How dates should be presented.</param>
        /// <param name="printSaleDetails">Whether the details of the sales should be printed.</param>
        /// <param name="printPaymentDetails">Whether the details of the payments should be printed.</param>
        /// <param name="showReadings">Whether the previous readings should be displayed.</param>
        /// <param name="isBlind">Whether the reading is locked down or from the backoffice.</param>
        /// <param name="totals">Counted totals of each payment method.</param>
        /// <param name="minutesForCleanup">How many minutes lock should last for.</param>
        /// <param name="printCashless">Whether the cashless values should be printed.</param>
        /// <returns>The id of the Terminal Reading.</returns>
        public int GenerateTerminalReading(string userId, string userName, int pcId, int? locationInd, string siteId, string reference, decimal amount, bool printProductDetails, bool printCostCentreDetails,
                                            bool printDepartmentDetails, out string eventLogDetail, string forUserId, int? forPCId = null, string cultureString = "en-GB", string dateFormat = "dd/MM/yyyy HH:mm",
                                             bool printSaleDetails = false, bool printPaymentDetails = false, bool showReadings = false, bool isBlind = false, List<CountedTotal> totals = null, int minutesForCleanup = 30, bool printCashless = false)
        {
            GetRecordLockData(); //ensure RecordLockProvider is instantiated

            // The key uses the target forPCId, not the calling pcId. A null forPCId concatenates
            // as an empty string, giving the key "Terminal Reading:". RemoveRecordLock(siteId,
            // pcId) matches a lock that was taken with forPCId equal to that pcId.
            if (!RecordLockData.InsertRecordLockWithCleanup(siteId, "Terminal Reading:" + forPCId, pcId, userId, minutesForCleanup))
            {
                throw new System.ApplicationException("Sorry, Terminal Reading is already in progress at this time for this user on this site");
            }

            try
            {
                // This is the only wrapper that passes forPCId. The value goes to both data
                // queries and can move the period start to that terminal's last reading.
                return this.This.GenerateReading(ReadingType.TerminalReading, cultureString, siteId, locationInd, userId,
                    userName, pcId,
                                        dateFormat, reference, printProductDetails, printDepartmentDetails, printCostCentreDetails,
                                        amount, out eventLogDetail, forUserId, forPCId: forPCId, printSaleDetails: printSaleDetails, printPaymentDetails: printPaymentDetails, showReadings: showReadings, isBlind: isBlind, countedTotals: totals, printCashless: printCashless);
            }
            catch (Exception ex)
            {
                // Releases the terminal lock under the same forPCId-based key before the exception
                // propagates.
                AppException.LogError("Error in GenerateTerminalReading", ex);
                RecordLockData.DeleteRecordLock(siteId, "Terminal Reading:" + forPCId);
                throw;
            }
        }

        /// <summary>
        /// Return the appropriate system set value for the relevant type of reading.
        /// </summary>
        /// <param name="configName">The SystemConfiguration name</param>
        /// <param name="siteId">The id of the site.</param>
        /// <param name="autoUpdate">Whether to automatically increment the ID afterwards.</param>
        /// <returns>The string value in SystemConfiguration</returns>
        private string GetNextReadingID(string configName, string siteId, bool autoUpdate)
        {
            // A new SystemConfiguration is created on each call. autoUpdate is forwarded as given,
            // and GenerateReading always passes true.
            var systemConfiguration = new SystemConfiguration();
            string nextValue = systemConfiguration.GetNextItemValue(configName, siteId, autoUpdate);
            // An empty or null stored value becomes "0", which GenerateReading converts to 0 and
            // then leaves the Reading ID line off the report. A non-numeric value makes
            // Convert.ToInt32 throw in the caller.
            return (!string.IsNullOrEmpty(nextValue)) ? nextValue : "0";
        }

        /// <summary>
        /// Generate a reading.
        /// </summary>
        /// <param name="type">Type of reference e.g. XReading</param>
        /// <param name="cultureString">Culture string of currency</param>
        /// <param name="siteId">The id of the site</param>
        /// <param name="locationInd">The location of the site</param>
        /// <param name="userId">The id of the user</param>
        /// <param name="pcId">The id of the pc</param>
        /// <param name="userName">Name of the user</param>
        /// <param name="dateFormat">How dates should be presented</param>
        /// <param name="reference">The reference of the reading</param>
        /// <param name="printProductDetails">Whether the product details should be printed</param>
        /// <param name="printDepartmentDetails">Whether the department details should be printed</param>
        /// <param name="printCostCentreDetails">Whether the cost centre details should be printed</param>
        /// <param name="amount">The amount of stock in the till</param>
        /// <param name="eventLogDetail">Event log detail</param>
        /// <param name="forUserId">The userId that the reading should be generated for</param>
        /// <param name="forPCId">The pcId that the reading should be generated for</param>
        /// <param name="printSaleDetails">Whether the sale details should be printed</param>
        /// <param name="printPaymentDetails">Whether the payment details should be printed</param>
        /// <param name="showReadings">Whether the readings should be shown</param>
        /// <param name="isBlind">Whether the reading is locked down or from the backoffice.</param>
        /// <param name="countedTotals">Counted totals of each payment method</param>
        /// <param name="printCashless">Whether cashless amounts should be printed</param>
        /// <returns>The id of the reading</returns>
        public int GenerateReading(ReadingType type, string cultureString, string siteId, int? locationInd, string userId, string userName, int pcId,
                                        string dateFormat, string reference, bool printProductDetails, bool printDepartmentDetails, bool printCostCentreDetails,
                                        decimal amount, out string eventLogDetail, string forUserId, int? forPCId = null,
                                        bool printSaleDetails = false, bool printPaymentDetails = false, bool showReadings = false, bool isBlind = false, List<CountedTotal> countedTotals = null, bool printCashless = false)            
        {
            // The cached store is shared with other methods, so setting IsBlind here also affects
            // later calls, such as GetReading, that do not set it themselves.
            var posReadingsData = GetPOSReadingsData();
            posReadingsData.IsBlind = isBlind;
            // This is the site's most recent reading of any type, and its end time is the default
            // start of the period.
            LastPOSReadingDate lastReading = posReadingsData.GetLastPOSReadingDate(siteId);

            //If X-Reading is run after the Z-Reading keeps it in the same financial day in reading
            DateTime from;

            // When that end time is later than the machine's current time, the period starts at
            // midnight of TodaysDBDateTime's date if one is supplied, otherwise at midnight of the
            // local date.
            if (lastReading != null && lastReading.EDateTime.CompareTo(DateTime.Now) > 0)
            {
                from = lastReading.TodaysDBDateTime.HasValue ? lastReading.TodaysDBDateTime.Value.Date : DateTime.Today;
            }
            else
            {
                // Otherwise the period starts where the last reading ended. When the site has no
                // reading yet, it starts at 1 January 2000, so a first reading covers everything
                // dated from then on.
                from = lastReading != null ? lastReading.EDateTime : new DateTime(2000, 01, 01, 0, 0, 0);
            }

            // A user's last shift reading can only move the start later. With a site reading
            // ending at 09:00 and the user's last shift reading at 11:30, the period starts at
            // 11:30; a user reading at 08:00 leaves the start at 09:00.
            if (!string.IsNullOrEmpty(forUserId))
            {
                LastPOSReadingDate userLastShiftReading = posReadingsData.GetLastPOSUserShiftReadingDate(siteId, forUserId);
                if (userLastShiftReading != null && userLastShiftReading.EDateTime > from)
                {
                    //only grab form last shift reading for user if it is this financial day
                    from = userLastShiftReading.EDateTime;
                }
            }
            else
            {
                // An empty string is turned into null, so the queries and InsertReading see a
                // single form meaning no user.
                forUserId = null;
            }

            if (forPCId.HasValue)
            {
                // This check runs after the user check and compares against the possibly advanced
                // start, so the latest of the three end times wins.
                LastPOSReadingDate terminalLastShiftReading = posReadingsData.GetLastPOSTerminalReadingDate(siteId, forPCId);
                if (terminalLastShiftReading != null && terminalLastShiftReading.EDateTime > from)
                {
                    //only grab form last shift reading for terminal if it is this financial day
                    from = terminalLastShiftReading.EDateTime;
                }
            }

            // There is no upper bound: everything from the start onwards is included. The same
            // null is reused later as the end when earlier readings are listed.
            DateTime? to = null;

            // Both lists use the same site, terminal, user, location and period. Either may be
            // null, and every later use checks for that.
            var invoices = posReadingsData.GetSalesInvoicesForPOSReading(siteId, forPCId, forUserId, locationInd, from, to);
            var receipts = posReadingsData.ProcessSalesReceiptsForPOSReading(siteId, forPCId, forUserId, locationInd, from, to);

            // These totals feed the footers of the sales, product, department, cost centre and tax
            // sections. Invoice lines of 2 × 3.50 and 1 × 1.00 give salesCount 3 and salesTotal
            // 8.00; a null list gives 0 and 0.00.
            int salesCount = invoices != null ? invoices.Sum(e => e.Quantity) : 0;
            decimal salesTotal = invoices != null ? invoices.Sum(e => e.Amount * e.Quantity) : 0.0m;

            int newId = 0; //just to make VS happy? Default case should always have a valid value

            // Each reading type draws on its own counter in system configuration for the site. A
            // type not listed here leaves newId at 0.
            switch (type)
            {
                case ReadingType.XReading:
                    newId = Convert.ToInt32(GetNextReadingID("NextXReadingId", siteId, true));
                    break;
                case ReadingType.ZReading:
                    newId = Convert.ToInt32(GetNextReadingID("NextZReadingId", siteId, true));
                    break;
                case ReadingType.ShiftReading:
                    newId = Convert.ToInt32(GetNextReadingID("NextUserReadingId", siteId, true));
                    break;
                case ReadingType.TerminalReading:
                    newId = Convert.ToInt32(GetNextReadingID("NextTerminalReadingId", siteId, true));
                    break;
            }

            // The reading record is created before any detail rows, because every detail row is
            // keyed by the returned readingId. isFinal starts false, and MarkFinalReading can set
            // it later.
            int readingId = posReadingsData.InsertReading(
                userId,
                siteId,
                (int) type,
                reference,
                pcId,
                forUserId,
                forPCId,
                isFinal: false,
                nextReadingId: newId);

            // A readingId below 1 counts as a failed insert, and no detail rows are written. The
            // Z, shift and terminal wrappers catch this exception and release their lock.
            if (readingId < 1)
            {
                throw new Exception(string.Format("Error inserting into Readings table for userId {0} siteId {1} readingType {2}", userId, siteId, (int) type));
            }

            // Row counter for this reading. Each InsertReadingDetail call takes the next number,
            // starting from 0, so moving or removing a call renumbers every later row.
            int sequenceId = 0;

            // The title row takes sequence 0 and names the reading type in both text forms.
            switch (type)
            {
                case ReadingType.XReading:
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "X Reading", "X Reading", 0.0m, false, true);
                    break;
                case ReadingType.ZReading:
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Z Reading", "Z Reading", 0.0m, false, true);
                    break;
                case ReadingType.ShiftReading:
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "User Shift Reading", "User Shift Reading", 0.0m, false, true);
                    break;
                case ReadingType.TerminalReading:
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Terminal Reading", "Terminal Reading", 0.0m, false, true);
                    break;
            }

            // Blank separator row. Every row carries a plain line and a bracketed template of the
            // same text, then a value and the overIsBlindFlag and showInRestrictedView flags.
            // Header rows up to the reference line pass true for showInRestrictedView, while most
            // report sections below pass false.
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, true);

            // This line is left out when the counter was empty or zero, so a reading can print
            // with no reading number.
            if (newId > 0)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Reading ID   : " + newId, "[{Reading ID}!13]: " + newId, 0.0m, false, true);
            }

            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Site ID      : " + siteId, "[{Site ID}!13]: " + siteId, 0.0m, false, true);
            // The plain line shows both userId and userName; the template shows the name only.
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "User ID      : " + userId + " " + userName, "[{User ID}!13]: " + userName, 0.0m, false, true);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "PC ID        : " + pcId, "[{PC ID}!13]: " + pcId, 0.0m, false, true);
            // When Now is set, it replaces the machine clock for this line only; the period start
            // above still uses DateTime.Now and DateTime.Today. The value is formatted with
            // dateFormat, which defaults to dd/MM/yyyy HH:mm.
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Date/Time    : " + (this.Now.HasValue ? this.Now.Value.ToString(dateFormat) : DateTime.Now.ToString(dateFormat)), "[{Date/Time}!13]: " + (this.Now.HasValue ? this.Now.Value.ToString(dateFormat) : DateTime.Now.ToString(dateFormat)), 0.0m, false, true);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Reference    : " + reference, "[{Reference}!13]: " + reference, 0.0m, false, true);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, true);

            // Optional itemised invoice list. Its header rows print even when there are no
            // invoices, but the separator and total rows do not.
            if (printSaleDetails)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Sales", "[{Sales}]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Time  Sale ID    Product ID        Amount", "[{Time}!5] [{Sale ID}!10] [{Product ID}!10] [{Amount}!-13]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "----- ---------- ---------- -------------", "[-!5] [-!10] [-!10] [-!13]", 0.0m, false, false);

                if (invoices != null && invoices.Count > 0)
                {
                    foreach (var dr in invoices)
                    {
                        // Each row shows the invoice time, its id zero-padded to ten digits (1234
                        // becomes 0000001234), the product id, and Amount × Quantity. Refunds
                        // (status 6) and voids (status 3) get an R or V before the amount, which
                        // is limited to 12 characters so the marker plus amount fill the 13 used
                        // on ordinary rows.
                        if (dr.StatusInd == 6) //refund
                        {
                            posReadingsData.InsertReadingDetail(
                                readingId, sequenceId++,
                                string.Format("{0} {1} {2} R{3}",
                                              dr.StatusDate.ToString("HH:mm").LimitLength(5),
                                              dr.SalesInvoiceID.ToString().PadLeft(10, '0'),
                                              dr.ProductId.LimitLength(10),
                                              (dr.Amount * dr.Quantity).FormatCurrency(cultureString).LimitLengthNumber(12)),
                                string.Format("[{0}!5] [{1}!10] [{2}!10]   R{3}",
                                              dr.StatusDate.ToString("HH:mm").LimitLength(5),
                                              dr.SalesInvoiceID.ToString().PadLeft(10, '0'),
                                              dr.ProductId.LimitLength(10), (dr.Amount * dr.Quantity)),
                                (dr.Amount * dr.Quantity),
                                false,
                                false);
                        }
                        else if (dr.StatusInd == 3) //void
                        {
                            posReadingsData.InsertReadingDetail(
                                readingId, sequenceId++,
                                string.Format("{0} {1} {2} V{3}",
                                              dr.StatusDate.ToString("HH:mm").LimitLength(5),
                                              dr.SalesInvoiceID.ToString().PadLeft(10, '0'),
                                              dr.ProductId.LimitLength(10),
                                              (dr.Amount * dr.Quantity).FormatCurrency(cultureString).LimitLengthNumber(12)),
                                string.Format("[{0}!5] [{1}!10] [{2}!10]   V{3}",
                                              dr.StatusDate.ToString("HH:mm").LimitLength(5),
                                              dr.SalesInvoiceID.ToString().PadLeft(10, '0'),
                                              dr.ProductId.LimitLength(10),
                                              (dr.Amount * dr.Quantity).FormatCurrency(cultureString)),
                                (dr.Amount * dr.Quantity),
                                false,
                                false);
                        }
                        else //anything else
                        {
                            // Any status other than 6 or 3 prints without a marker, and the amount
                            // is limited to 13 characters.
                            posReadingsData.InsertReadingDetail(
                                readingId, sequenceId++,
                                string.Format("{0} {1} {2} {3}",
                                              dr.StatusDate.ToString("HH:mm").LimitLength(5),
                                              dr.SalesInvoiceID.ToString().PadLeft(10, '0'),
                                              dr.ProductId.LimitLength(10),
                                              (dr.Amount * dr.Quantity).FormatCurrency(cultureString).LimitLengthNumber(13)),
                                string.Format("[{0}!5] [{1}!10] [{2}!10]   {3}",
                                              dr.StatusDate.ToString("HH:mm").LimitLength(5),
                                              dr.SalesInvoiceID.ToString().PadLeft(10, '0'),
                                              dr.ProductId.LimitLength(10),
                                              (dr.Amount * dr.Quantity).FormatCurrency(cultureString)),
                                (dr.Amount * dr.Quantity),
                                false,
                                false);
                        }
                    }

                    // The footer total is salesTotal, the Amount × Quantity sum over every
                    // invoice, including refunds and voids.
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                                ---------", "[_!31] [-!9]", 0.0m, false, false);
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                                " + salesTotal.FormatCurrency(cultureString).LimitLengthNumber(9), "[_!31] " + salesTotal, 0.0m, false, false);
                }

                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            }

            // Product analysis groups invoices by ProductId in key order. Each group shows the
            // largest ProductDesc in string order, the summed Quantity, and the summed Amount ×
            // Quantity; lines of 2 × 3.50 and 1 × 3.50 for one product give quantity 3 and amount
            // 10.50.
            if (printProductDetails)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Product Analysis Sales", "[{Product Analysis}] [{Sales}]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "", "", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "ID         Description      Qty    Amount", "[{ID}!10] [{Description}!14] [{Qty}!-5] [{Amount}!-9]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "---------- -------------- ----- ---------", "[-!10] [-!14] [-!5] [-!-9]", 0.0m, false, false);

                if (invoices != null && invoices.Count > 0)
                {
                    var groupedProductReceipts = from e in invoices
                                             group e by e.ProductId
                                             into g
                                             orderby g.Key
                                             select new
                                             {
                                                 productId = g.Key,
                                                 productDesc = g.Max(m => m.ProductDesc),
                                                 quantity = g.Sum(m => m.Quantity),
                                                 amount = g.Sum(m => m.Amount * m.Quantity),
                                             };

                    foreach (var productTotal in groupedProductReceipts)
                    {
                        posReadingsData.InsertReadingDetail(
                            readingId, sequenceId++,
                            string.Format("{0} {1} {2} {3}",
                                          productTotal.productId.LimitLength(10),
                                          productTotal.productDesc.LimitLength(14),
                                          productTotal.quantity.ToString().LimitLengthNumber(5),
                                          productTotal.amount.FormatCurrency(cultureString).LimitLengthNumber(9)),
                            string.Format("[{0}!10] [{1}!14] [{2}!-5]   {3}",
                                          productTotal.productId.LimitLength(10), productTotal.productDesc.LimitLength(14),
                                          productTotal.quantity.ToString().LimitLength(5),
                                          productTotal.amount.FormatCurrency(cultureString)),
                            productTotal.amount * productTotal.quantity,
                            false,
                            false);

                    }

                    // The footer reuses salesCount and salesTotal, which equal the sums of the
                    // group rows above.
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                          ----- ---------", "[_!25] [-!5] [-!9]", 0.0m, false, false);
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("                          {0} {1}", salesCount.ToString().LimitLengthNumber(5), salesTotal.FormatCurrency(cultureString).LimitLengthNumber(9)), string.Format("[_!25] [{0}!-5]   {1}", salesCount, salesTotal), 0.0m, false, false);
                }
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            }

            // Department analysis uses the same layout and rules as the product section, grouped
            // by DepartmentId and described by the largest DeparmentDesc in each group.
            if (printDepartmentDetails)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Department Analysis Sales", "[{Department Analysis}] [{Sales}]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "ID         Description      Qty    Amount", "[{ID}!10] [{Description}!14] [{Qty}!-5] [{Amount}!-9]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "---------- -------------- ----- ---------", "[-!10] [-!14] [-!5] [-!-9]", 0.0m, false, false);

                if (invoices != null && invoices.Count > 0)
                {
                    var groupedDepartmentReceipts = from e in invoices
                                                 group e by e.DepartmentId
                                                 into g
                                                 orderby g.Key
                                                 select new
                                                 {
                                                     deparmentId = g.Key,
                                                     deparmentDesc = g.Max(m => m.DeparmentDesc),
                                                     quantity = g.Sum(m => m.Quantity),
                                                     amount = g.Sum(m => m.Amount * m.Quantity),
                                                 };

                    foreach (var departmentTotal in groupedDepartmentReceipts)
                    {
                        posReadingsData.InsertReadingDetail(
                            readingId, sequenceId++,
                            string.Format("{0} {1} {2} {3}", departmentTotal.deparmentId.LimitLength(10),
                                          departmentTotal.deparmentDesc.LimitLength(14),
                                          departmentTotal.quantity.ToString().LimitLengthNumber(5),
                                          departmentTotal.amount.FormatCurrency(cultureString).LimitLengthNumber(9)),
                            string.Format("[{0}!10] [{1}!14] [{2}!-5]   {3}",
                                          departmentTotal.deparmentId.LimitLength(10),
                                          departmentTotal.deparmentDesc.LimitLength(14), departmentTotal.quantity,
                                          departmentTotal.amount.FormatCurrency(cultureString)),
                            departmentTotal.amount * departmentTotal.quantity,
                            false,
                            false);
                    }

                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                          ----- ---------", "[_!25] [-!5] [-!9]", 0.0m, false, false);
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("                          {0} {1}", salesCount.ToString().LimitLengthNumber(5), salesTotal.FormatCurrency(cultureString).LimitLengthNumber(9)), string.Format("[_!25] [{0}!-5]   {1}", salesCount, salesTotal), 0.0m, false, false);
                }
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            }

            // Cost centre analysis repeats that layout again, grouped by CostCentreId with the
            // largest CostCentreDesc in each group.
            if (printCostCentreDetails)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Cost Centre Analysis Sales", "[{Cost Centre Analysis}] [{Sales}]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "ID         Description      Qty    Amount", "[{ID}!10] [{Description}!14] [{Qty}!-5] [{Amount}!-9]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "---------- -------------- ----- ---------", "[-!10] [-!14] [-!5] [-!-9]", 0.0m, false, false);

                if (invoices != null && invoices.Count > 0)
                {

                    var groupedCostCentreReceipts = from e in invoices
                                                    group e by e.CostCentreId
                                                        into g
                                                        orderby g.Key
                                                        select new
                                                        {
                                                            costCentreId = g.Key,
                                                            costCentreDesc = g.Max(m => m.CostCentreDesc),
                                                            quantity = g.Sum(m => m.Quantity),
                                                            amount = g.Sum(m => m.Amount * m.Quantity),
                                                        };

                    foreach (var costCentreTotal in groupedCostCentreReceipts)
                    {
                        posReadingsData.InsertReadingDetail(
                            readingId, sequenceId++,
                            string.Format("{0} {1} {2} {3}", costCentreTotal.costCentreId.LimitLength(10),
                                          costCentreTotal.costCentreDesc.LimitLength(14),
                                          costCentreTotal.quantity.ToString().LimitLengthNumber(5),
                                          costCentreTotal.amount.FormatCurrency(cultureString).LimitLengthNumber(9)),
                            string.Format("[{0}!10] [{1}!14] [{2}!-5]   {3}",
                                          costCentreTotal.costCentreId.LimitLength(10),
                                          costCentreTotal.costCentreDesc.LimitLength(14), costCentreTotal.quantity,
                                          costCentreTotal.amount.FormatCurrency(cultureString)),
                            costCentreTotal.amount * costCentreTotal.quantity,
                            false,
                            false);
                    }

                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                          ----- ---------", "[_!25] [-!5] [-!9]", 0.0m, false, false);
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("                          {0} {1}", salesCount.ToString().LimitLengthNumber(5), salesTotal.FormatCurrency(cultureString).LimitLengthNumber(9)), string.Format("[_!25] [{0}!-5]   {1}", salesCount, salesTotal), 0.0m, false, false);
                }
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            }

            // The tax analysis header is always printed, unlike the optional sections above; only
            // its rows and footer depend on there being invoices.
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Tax Analysis Sales", "[{Tax Analysis}] [{Sales}]", 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Description        Qty        Amount", "[{Description}!16] [{Qty}!-5] [{Amount}!-13]", 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "---------------- ----- -------------", "[-!16] [-!-5] [-!13]", 0.0m, false, false);

            if (invoices != null && invoices.Count > 0)
            {
                // Groups by TaxCodeId in key order, taking the highest TaxRate in each group, the
                // summed Quantity, and the summed Amount × Quantity.
                var groupedVatReceipts = from e in invoices
                                         group e by e.TaxCodeId
                                             into g
                                             orderby g.Key
                                             select new
                                             {
                                                 taxId = g.Key,
                                                 taxRate = g.Max(m => m.TaxRate),
                                                 quantity = g.Sum(m => m.Quantity),
                                                 amount = g.Sum(m => m.Amount * m.Quantity),
                                             };

                foreach (var vatTotal in groupedVatReceipts)
                {
                    // The tax id is limited to 15 characters minus the length of the rate text. A
                    // rate of 20 formats with "F" as "20.00", which is 5 characters and leaves 10
                    // for the id. The "F" format follows the current culture's decimal separator.
                    int vatFieldWidth = 15;
                    int taxRateSpaces = vatTotal.taxRate.ToString("F").Length;
                    int extraPaddingSpaces = vatFieldWidth - taxRateSpaces;

                    posReadingsData.InsertReadingDetail(
                        readingId, sequenceId++,
                        string.Format("{0}{1}% {2} {3}", vatTotal.taxId.LimitLength(extraPaddingSpaces),
                                      vatTotal.taxRate.ToString("F"),
                                      vatTotal.quantity.ToString().LimitLengthNumber(5),
                                      vatTotal.amount.FormatCurrency(cultureString).LimitLengthNumber(13)),
                        string.Format("[{0} {1}%!16] [{2}!-5]       {3}", vatTotal.taxId.LimitLength(extraPaddingSpaces),
                                      vatTotal.taxRate.ToString("F"), vatTotal.quantity,
                                      vatTotal.amount.FormatCurrency(cultureString)),
                        vatTotal.amount * vatTotal.quantity,
                        false,
                        false);
                }

                // The footer repeats salesCount and salesTotal.
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                 ----- -------------", "[_!25] [-!5] [-!13]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("                 {0} {1}", salesCount.ToString().LimitLengthNumber(5), salesTotal.FormatCurrency(cultureString).LimitLengthNumber(13)), string.Format("[_!25] [{0}!-5]   {1}", salesCount, salesTotal), 0.0m, false, false);
            }


            posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);

            // Optional payment listing in two parts: receipts with Active status first, then
            // receipts with Unallocated status.
            if (printPaymentDetails)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Payments", "[[{Payments}]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Time  Payment ID Pay.         Amount", "[{Time}!5] [{Payment ID}!10] [{Pay.}!5] [{Amount}!-13]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "----- ---------- ----- -------------", "[-!5] [-!10] [-!5] [-!13]", 0.0m, false, false);

                decimal itemClearedAmount = 0.0m;

                if (receipts != null && receipts.Count > 0)
                {
                    // The total adds every Active receipt, but the loop below lists only Active
                    // receipts with a positive amount. An Active receipt of -5.00 therefore lowers
                    // the total without appearing as a row.
                    itemClearedAmount = receipts.Where(e => e.StatusInd == (int)ReceiptStatus.Active).Sum(e => e.Amount);

                    foreach (var dr in receipts)
                    {
                        // Amounts of zero or below are never listed in this part, whatever their
                        // status.
                        if (dr.Amount > 0.0m)
                        {
                            if (dr.StatusInd == (int)ReceiptStatus.Active) // For Items Cleared
                            {
                                posReadingsData.InsertReadingDetail(
                                    readingId, sequenceId++,
                                    string.Format("{0} {1} {2} {3}",
                                                  dr.ReceivedDate.ToString("HH:mm").LimitLength(5),
                                                  dr.Id.ToString().PadLeft(10, '0'),
                                                  dr.PaymentMethodId.LimitLength(5),
                                                  dr.Amount.FormatCurrency(cultureString).LimitLengthNumber(13)),
                                    string.Format("[{0}!5] [{1}!10] [{2}!5]   {3}",
                                                  dr.ReceivedDate.ToString("HH:mm").LimitLength(5),
                                                  dr.Id.ToString().PadLeft(10, '0'),
                                                  dr.PaymentMethodId.LimitLength(5),
                                                  dr.Amount.FormatCurrency(cultureString)),
                                    dr.Amount,
                                    false,
                                    false);
                            }

                        }
                    }

                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                       -------------", "[_!22] [-!13]", 0.0m, false, false);
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("                       {0}", itemClearedAmount.FormatCurrency(cultureString).LimitLengthNumber(13)), string.Format("[_!22] {0}", itemClearedAmount), 0.0m, false, false);
                }

                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Unallocated Payments", "[[{Unallocated Payments}]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Time  Payment ID Pay.         Amount", "[{Time}!5] [{Payment ID}!10] [{Pay.}!5] [{Amount}!-13]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "----- ---------- ----- -------------", "[-!5] [-!10] [-!5] [-!13]", 0.0m, false, false);

                decimal unallocatedAmount = 0.0m;

                if (receipts != null && receipts.Count > 0)
                {
                    // As above, the unallocated total includes amounts of zero or below that the
                    // list skips.
                    unallocatedAmount = receipts.Where(e => e.StatusInd == (int)ReceiptStatus.Unallocated).Sum(e => e.Amount);

                    foreach (var dr in receipts)
                    {
                        if (dr.Amount > 0.0m && dr.StatusInd == (int)ReceiptStatus.Unallocated) //unallocated payments
                        {

                            posReadingsData.InsertReadingDetail(
                                readingId, sequenceId++,
                                string.Format("{0} {1} {2} {3}",
                                              dr.ReceivedDate.ToString("HH:mm").LimitLength(5),
                                              dr.Id.ToString().PadLeft(10, '0'),
                                              dr.PaymentMethodId.LimitLength(5),
                                              dr.Amount.FormatCurrency(cultureString).LimitLengthNumber(13)),
                                string.Format("[{0}!5] [{1}!10] [{2}!5]   {3}",
                                              dr.ReceivedDate.ToString("HH:mm").LimitLength(5),
                                              dr.Id.ToString().PadLeft(10, '0'),
                                              dr.PaymentMethodId.LimitLength(5),
                                              dr.Amount.FormatCurrency(cultureString)),
                                dr.Amount,
                                false,
                                false);

                        }
                    }

                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                       -------------", "[_!22] [-!13]", 0.0m, false, false);
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("                       {0}", unallocatedAmount.FormatCurrency(cultureString).LimitLengthNumber(13)), string.Format("[_!22] {0}", unallocatedAmount), 0.0m, false, false);
                }
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            }

            // Payment analysis is always printed. It covers only banked receipts, those with
            // NonBankedIncomeInd 0.
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Payment Analysis", "[{Payment Analysis}]", 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "ID         Description      Qty    Amount", "[{ID}!10] [{Description}!14] [{Qty}!-5] [{Amount}!-9]", 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "---------- -------------- ----- ---------", "[-!10] [-!14] [-!5] [-!-9]", 0.0m, false, false);

            decimal totalPaymentAmount = 0.0m;
            int totalPaymentCount = 0;

            if (receipts != null && receipts.Count > 0)
            {
                var bankedReceipts = receipts.Where(a => a.NonBankedIncomeInd == 0);
                // There is no orderby here, so methods appear in the order each is first met in
                // the receipts list, which GroupBy keeps.
                var groupedPaymentReceipts = from e in bankedReceipts
                                             group e by e.PaymentMethodId
                                                 into g
                                                 select new
                                                 {
                                                     itemCount = g.Count(m => m.Id != 0), //manual/ !clearance recon does not count
                                                     paymentMethodId = g.Key,
                                                     paymentMethodDesc = g.Max(m => m.PaymentMethodDesc),
                                                     amount = g.Sum(m => m.Amount),
                                                     refundCount = g.Count(e => e.StatusInd == (int)ReceiptStatus.Refund),
                                                 };

                foreach (var paymentTotal in groupedPaymentReceipts)
                {

                    // The printed quantity is the method's Active receipts minus its Refund
                    // receipts, recounted from bankedReceipts: 5 Active and 1 Refund print 4. The
                    // printed amount sums every receipt of the method, whatever its status.
                    int itemCount = bankedReceipts.Where(e => e.PaymentMethodId == paymentTotal.paymentMethodId && e.StatusInd == (int)ReceiptStatus.Active).Count();
                    int refundCount = bankedReceipts.Where(e => e.PaymentMethodId == paymentTotal.paymentMethodId && e.StatusInd == (int)ReceiptStatus.Refund).Count();
                    posReadingsData.InsertReadingDetail(
                        readingId, sequenceId++,
                        string.Format("{0} {1} {2} {3}",
                                      paymentTotal.paymentMethodId.LimitLength(10),
                                      paymentTotal.paymentMethodDesc.LimitLength(14),
                                      (itemCount - refundCount).ToString().LimitLengthNumber(5),
                                      paymentTotal.amount.FormatCurrency(cultureString).LimitLengthNumber(9)),
                        string.Format("[{0}!10] [{1}!14] [{2}!-5]   {3}",
                                      paymentTotal.paymentMethodId.LimitLength(10),
                                      paymentTotal.paymentMethodDesc.LimitLength(14), (itemCount - refundCount),
                                      paymentTotal.amount.FormatCurrency(cultureString)),
                        paymentTotal.amount,
                        false,
                        false);
                }

                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                          ----- ---------", "[_!25] [-!5] [-!9]", 0.0m, false, false);

                // The footer applies the same count rule over all banked receipts.
                // totalPaymentAmount is also the figure the overall variance is measured against
                // later.
                totalPaymentCount = bankedReceipts.Count(e => e.StatusInd == (int)ReceiptStatus.Active) - bankedReceipts.Count(e => e.StatusInd == (int)ReceiptStatus.Refund);
                totalPaymentAmount = bankedReceipts.Sum(e => e.Amount);

                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("                          {0} {1}", totalPaymentCount.ToString().LimitLengthNumber(5), totalPaymentAmount.FormatCurrency(cultureString).LimitLengthNumber(9)), string.Format("[_!25] [{0}!-5]   {1}", totalPaymentCount, totalPaymentAmount), 0.0m, false, false);

                // The summary becomes "total/count". The else branch writes a zero summary, so
                // eventLogDetail, an out parameter, is assigned on both paths; later sections
                // replace it before the final append.
                eventLogDetail = totalPaymentAmount.FormatCurrency(cultureString);
                eventLogDetail = eventLogDetail + "/" + totalPaymentCount.ToString();
            }
            else
            {
                eventLogDetail = 0.0m.FormatCurrency(cultureString);
                eventLogDetail = eventLogDetail + "/" + 0;
            }

            posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);

            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Non Banked Income", "[{Non Banked Income}]", 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "ID         Description      Qty    Amount", "[{ID}!10] [{Description}!14] [{Qty}!-5] [{Amount}!-9]", 0.0m, false, false);
            posReadingsData.InsertReadingDetail(readingId, sequenceId++, "---------- -------------- ----- ---------", "[-!10] [-!14] [-!5] [-!-9]", 0.0m, false, false);

            decimal nonBankedTotalPaymentAmount = 0.0m;
            int nonBankedTotalPaymentCount = 0;

            if (receipts != null && receipts.Count > 0)
            {
                // Non-banked income covers receipts with NonBankedIncomeInd 1.
                var nonBankedIncomeReceipts = receipts.Where(a => a.NonBankedIncomeInd == 1);

                // Groups in key order. A row's quantity counts only receipts with a non-zero Id,
                // but the footer count includes every non-banked receipt, so two receipts with Id
                // 0 and one with Id 7 print 1 on the row and 3 in the footer.
                var groupedNonBankedIncomeReceipts = from e in nonBankedIncomeReceipts
                                                         group e by e.PaymentMethodId
                                                             into g
                                                             orderby g.Key
                                                             select new
                                                             {
                                                                 paymentMethodId = g.Key,
                                                                 paymentMethodDesc = g.Max(m => m.PaymentMethodDesc),
                                                                 quantity = g.Count(m => m.Id != 0),
                                                                 amount = g.Sum(m => m.Amount),
                                                             };

                foreach (var paymentTotal in groupedNonBankedIncomeReceipts)
                {

                    posReadingsData.InsertReadingDetail(
                        readingId, sequenceId++,
                        string.Format("{0} {1} {2} {3}", paymentTotal.paymentMethodId.LimitLength(10),
                                      paymentTotal.paymentMethodDesc.LimitLength(14),
                                      paymentTotal.quantity.ToString().LimitLengthNumber(5),
                                      paymentTotal.amount.FormatCurrency(cultureString).LimitLengthNumber(9)),
                        string.Format("[{0}!10] [{1}!14] [{2}!-5]   {3}",
                                      paymentTotal.paymentMethodId.LimitLength(10),
                                      paymentTotal.paymentMethodDesc.LimitLength(14), paymentTotal.quantity,
                                      paymentTotal.amount.FormatCurrency(cultureString)),
                        paymentTotal.amount * paymentTotal.quantity,
                        false,
                        false);
                }

                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "                          ----- ---------", "[_!25] [-!5] [-!9]", 0.0m, false, false);

                nonBankedTotalPaymentCount = nonBankedIncomeReceipts.Count();
                nonBankedTotalPaymentAmount = nonBankedIncomeReceipts.Sum(e => e.Amount);

                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("                          {0} {1}", nonBankedTotalPaymentCount.ToString().LimitLengthNumber(5), nonBankedTotalPaymentAmount.FormatCurrency(cultureString).LimitLengthNumber(9)), string.Format("[_!25] [{0}!-5]   {1}", nonBankedTotalPaymentCount, nonBankedTotalPaymentAmount), 0.0m, false, false);

                // Replaces the banked summary written above with the non-banked "total/count". A
                // non-empty receipts list with no non-banked entries still takes this branch and
                // writes a zero total and count.
                eventLogDetail = nonBankedTotalPaymentAmount.FormatCurrency(cultureString);
                eventLogDetail = eventLogDetail + "/" + nonBankedTotalPaymentCount.ToString();
            }
            else
            {
                eventLogDetail = 0.0m.FormatCurrency(cultureString);
                eventLogDetail = eventLogDetail + "/" + 0;
            }

            posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);

            //Cashless Transaction Summary
            if (printCashless)
            {
                // Optional cashless summary built from rows with AccountTypeInd 1: one Payments
                // row from receipts, then Sales (status 2) and Credit Notes (status 7) rows from
                // invoices.
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Cashless Transaction Summary", "[[{Cashless Transaction Summary}]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Description     Qty    Amount Trans.", "[{Description}!13] [{Qty}!-5] [{Amount}!-9] [{Trans.}!5]", 0.0m, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "------------- ----- --------- ------", "[-!13] [-!5] [-!9] [-!5]", 0.0m, false, false);

                decimal paymentsTotalAmount = 0.0m;
                int paymentsTotalCount = 0;
                if (receipts != null && receipts.Count > 0)
                {
                    // These are plain Amount sums without Quantity. With no receipts, the Payments
                    // row is left out entirely rather than printed as zero.
                    paymentsTotalAmount = receipts.Where(e => e.AccountTypeInd == 1).Sum(e => e.Amount);
                    paymentsTotalCount = receipts.Where(e => e.AccountTypeInd == 1).Count();

                    // The Payments row leaves its quantity column empty and shows the receipt
                    // count in the last column.
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("{0} {1} {2} {3}",
                                                                                                    "Payments".LimitLength(13),
                                                                                                    string.Empty.LimitLengthNumber(5),
                                                                                                    paymentsTotalAmount.FormatCurrency(cultureString).LimitLengthNumber(9),
                                                                                                    paymentsTotalCount.ToString().LimitLengthNumber(5)),
                                                                                                 string.Format("[{0}!13] [{1}!-5] [{2}!-9]   {3}",
                                                                                                    "Payments".LimitLength(13),
                                                                                                    string.Empty.LimitLengthNumber(5),
                                                                                                    (paymentsTotalAmount.ToString().LimitLength(9)).FormatCurrency(cultureString),
                                                                                                    paymentsTotalCount.ToString().LimitLengthNumber(5).FormatCurrency(cultureString)),
                                                                                                 paymentsTotalAmount, false, false);
                }

                decimal salesTotalAmount = 0.0m;
                int salesTotalCount = 0;
                if (invoices != null && invoices.Count > 0)
                {
                    // Sales counts invoice lines with AccountTypeInd 1 and status 2. The same two
                    // variables are then reused for the status 7 Credit Notes row.
                    salesTotalAmount = invoices.Where(e => e.AccountTypeInd == 1 && e.StatusInd == 2).Sum(e => e.Amount);
                    salesTotalCount = invoices.Where(e => e.AccountTypeInd == 1 && e.StatusInd == 2).Count();

                    // Sales and Credit Notes rows show their count twice, in the quantity column
                    // and again in the last column.
                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("{0} {1} {2} {3}",
                                                                                                    "Sales".LimitLength(13),
                                                                                                    salesTotalCount.ToString().LimitLengthNumber(5),
                                                                                                    salesTotalAmount.FormatCurrency(cultureString).LimitLengthNumber(9),
                                                                                                    salesTotalCount.ToString().LimitLengthNumber(5)),
                                                                                                 string.Format("[{0}!13] [{1}!-5] [{2}!-9]   {3}",
                                                                                                    "Sales".LimitLength(13),
                                                                                                   salesTotalCount.ToString().LimitLengthNumber(5) ,
                                                                                                    (salesTotalAmount.ToString().LimitLength(9)).FormatCurrency(cultureString),
                                                                                                   (salesTotalCount.ToString().LimitLengthNumber(5)).FormatCurrency(cultureString)),
                                                                                                 salesTotalAmount, false, false);
            

                    salesTotalAmount = invoices.Where(e => e.AccountTypeInd == 1 && e.StatusInd == 7).Sum(e => e.Amount);
                    salesTotalCount = invoices.Where(e => e.AccountTypeInd == 1 && e.StatusInd == 7).Count();

                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("{0} {1} {2} {3}",
                                                                                                    "Credit Notes".LimitLength(13),
                                                                                                    salesTotalCount.ToString().LimitLengthNumber(5),
                                                                                                    salesTotalAmount.FormatCurrency(cultureString).LimitLengthNumber(9),
                                                                                                    salesTotalCount.ToString().LimitLengthNumber(5)),
                                                                                                 string.Format("[{0}!13] [{1}!-5] [{2}!-9]   {3}",
                                                                                                    "Credit Notes".LimitLength(13),
                                                                                                    salesTotalCount.ToString().LimitLengthNumber(5),
                                                                                                    (salesTotalAmount.ToString().LimitLength(9)).FormatCurrency(cultureString),
                                                                                                    (salesTotalCount.ToString().LimitLengthNumber(5)).FormatCurrency(cultureString)),
                                                                                                 salesTotalAmount, false, false);
                }
                else
                {
                    // With no invoices, both rows are still printed with a zero count and amount.
                    salesTotalAmount = 0.0m;
                    salesTotalCount = 0;

                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("{0} {1} {2} {3}",
                                                                                                   "Sales".LimitLength(13),
                                                                                                   "0".LimitLengthNumber(5),
                                                                                                   salesTotalAmount.FormatCurrency(cultureString).LimitLengthNumber(9),
                                                                                                   salesTotalCount.ToString().LimitLengthNumber(5)),
                                                                                                string.Format("[{0}!13] [{1}!-5] [{2}!-9]   {3}",
                                                                                                   "Sales".LimitLength(13),
                                                                                                   salesTotalCount.ToString().LimitLengthNumber(5),
                                                                                                   (salesTotalAmount.ToString().LimitLength(9)).FormatCurrency(cultureString),
                                                                                                   (salesTotalCount.ToString().LimitLength(5)).FormatCurrency(cultureString)),
                                                                                                salesTotalAmount, false, false);

                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Format("{0} {1} {2} {3}",
                                                                                                  "Credit Notes".LimitLength(13),
                                                                                                  salesTotalCount.ToString().LimitLengthNumber(5),
                                                                                                  salesTotalAmount.FormatCurrency(cultureString).LimitLengthNumber(9),
                                                                                                  salesTotalCount.ToString().LimitLengthNumber(5)),
                                                                                               string.Format("[{0}!13] [{1}!-5] [{2}!-9]   {3}",
                                                                                                  "Credit Notes".LimitLength(13),
                                                                                                  salesTotalCount.ToString().LimitLengthNumber(5),
                                                                                                  (salesTotalAmount.ToString().LimitLength(9)).FormatCurrency(cultureString),
                                                                                                  (salesTotalCount.ToString().LimitLengthNumber(5)).FormatCurrency(cultureString)),
                                                                                               salesTotalAmount, false, false);
                }

                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, 0.0m, false, false);
            }

            /* Variance */

            List<CountedTotal> foundUserEnteredCounted;
            decimal variance;

            // Set when any single payment method's counted total differs from its recorded amount
            // by more than the allowance. It changes which variance messages are printed.
            bool hasPaymentMethodVariance = false;

            //Get Variance Allowance Amount from SystemConfig Table
            var systemConfigurations = new SystemConfigurations(siteId, new[]{"POSShiftVarianceAllowed"});

            decimal lowVarianceAmount;
            // The configured allowance has its first character dropped before parsing. If the rest
            // does not parse, TryParse leaves lowVarianceAmount at 0, and any non-zero variance
            // then counts as unacceptable. An empty configured value makes Substring throw.
            Decimal.TryParse(systemConfigurations.GetValueFromID("POSShiftVarianceAllowed").ToString().Substring(1), out lowVarianceAmount);
            
            // The counted-totals section appears only when countedTotals is supplied; an empty
            // list still prints its header rows.
            if (countedTotals != null)
            {
                // The section has four header rows, then one row per method with receipts, one per
                // counted method with no receipts, a separator, and a total row.
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "User Entered Totals", "[{User Entered Totals}]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "Description      Amount    Entered   Variance", "[{Description}!12] [{Amount}!-9] [{Entered}!-9] [{Variance}!-9]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "------------ ---------- ---------- ----------", "[-!12] [-!-9] [-!-9] [-!-9]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
                decimal totalPaymentTotal = 0.0m;
                decimal totalUserAmount = 0.0m;
                // Replacing a null receipts list with an empty one lets the counts below run. The
                // replacement persists, so the refund check further down sees an empty list.
                receipts = receipts ?? new List<ProcessSalesReceiptsForPOSReading>();
                if (receipts.Count > 0 || countedTotals.Count > 0)
                {
                    // Groups every receipt, banked and non-banked alike, by payment method and
                    // orders the groups by description, unlike the banked-only payment analysis.
                    var salesReceiptsGroupedByPaymentMethod = (from e in receipts
                                                              group e by e.PaymentMethodId
                                                                  into g
                                                                  select new
                                                                  {
                                                                      paymentMethodId = g.Key,
                                                                      paymentMethodDesc = g.Max(m => m.PaymentMethodDesc),
                                                                      amount = g.Sum(m => m.Amount),
                                                                      refundCount = g.Count(e => e.StatusInd == (int)ReceiptStatus.Refund)
                                                                  }).OrderBy(x => x.paymentMethodDesc);

                    foreach (var item in salesReceiptsGroupedByPaymentMethod)
                    {
                        // Only the first counted total for a method is used in its row. Any others
                        // with the same PaymentMethodId are skipped there but still added into
                        // totalUserAmount. A method with no counted total compares against 0.
                        foundUserEnteredCounted = countedTotals.Where(p => p.PaymentMethodId == item.paymentMethodId).ToList();
                        CountedTotal firstCountedTotal = foundUserEnteredCounted.FirstOrDefault() ?? new CountedTotal { Amount = 0.0m };
                        // The format starts at index 1, so the payment method id is passed but not
                        // printed. Each row shows the description, recorded amount, counted
                        // amount, and counted minus recorded.
                        posReadingsData.InsertReadingDetail(readingId, sequenceId++,
                                                          string.Format("{1} {2} {3} {4}",
                                                                      item.paymentMethodId.LimitLength(10),
                                                                      item.paymentMethodDesc.LimitLength(12),
                                                                      item.amount.FormatCurrency(cultureString).LimitLengthNumber(10),
                                                                      firstCountedTotal.Amount.FormatCurrency(cultureString).LimitLengthNumber(10),
                                                                      (firstCountedTotal.Amount - item.amount).FormatCurrency(cultureString).LimitLengthNumber(10)
                                                                      ),
                                                          string.Format("[{1}!13] {2} {3} {4}",
                                                                      item.paymentMethodId.LimitLength(10),
                                                                      item.paymentMethodDesc.LimitLength(12),
                                                                      item.amount.FormatCurrency(cultureString),
                                                                      firstCountedTotal.Amount.FormatCurrency(cultureString),
                                                                      (firstCountedTotal.Amount - item.amount).FormatCurrency(cultureString)
                                                                      ),
                                                          item.amount, false, false);

                        // A method variance is flagged only beyond the allowance. With an
                        // allowance of 1.00 and a recorded 50.00, a count of 48.50 differs by 1.50
                        // and sets the flag, while 49.20 does not.
                        if (Math.Abs(item.amount - firstCountedTotal.Amount) > lowVarianceAmount)
                            hasPaymentMethodVariance = true;
                    }

                    if (countedTotals != null)
                    {
                        // Counted totals whose method has no receipts print with a recorded amount
                        // of 0. The grouped query is deferred, so it is evaluated again for each
                        // counted total tested here.
                        var notInReceipts = countedTotals.Where(p => !salesReceiptsGroupedByPaymentMethod.Any(q => q.paymentMethodId == p.PaymentMethodId));
                        // All is used only to visit every item. The lambda always returns true, so
                        // All never stops early.
                        notInReceipts.All(total =>
                            {
                                posReadingsData.InsertReadingDetail(readingId, sequenceId++,
                                                          string.Format("{1} {2} {3} {4}",
                                                                      total.PaymentMethodId.LimitLength(10),
                                                                      total.PaymentMethodDesc.LimitLength(12),
                                                                      0.0m.FormatCurrency(cultureString).LimitLengthNumber(10),
                                                                      total.Amount.FormatCurrency(cultureString).LimitLengthNumber(10),
                                                                      (total.Amount - 0.0m).FormatCurrency(cultureString).LimitLengthNumber(10)
                                                                      ),
                                                          string.Format("[{1}!13] {2} {3} {4}",
                                                                      total.PaymentMethodId.LimitLength(10),
                                                                      total.PaymentMethodDesc.LimitLength(12),
                                                                      0.0m.FormatCurrency(cultureString),
                                                                      total.Amount.FormatCurrency(cultureString),
                                                                      (total.Amount - 0.0m).FormatCurrency(cultureString)
                                                                      ),
                                                          0.0m, false, false);

                                

                                // Only a positive counted amount for a method with no receipts
                                // sets the flag; zero or negative amounts do not, and the
                                // allowance is not applied here.
                                if (total.Amount > 0.0m)
                                    hasPaymentMethodVariance = true;
                                return true;
                            });
                    }

                    posReadingsData.InsertReadingDetail(readingId, sequenceId++, "------------ ---------- ---------- ----------", "[-!13] [-!-10] [-!-10] [-!-10]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
                    // These totals cover all receipts, including non-banked income, and all
                    // counted totals, including repeated methods.
                    totalPaymentTotal = receipts.Sum(e => e.Amount);
                    totalUserAmount = countedTotals.Sum(p => p.Amount);
                    posReadingsData.InsertReadingDetail(
                        readingId,
                        sequenceId++, string.Format("{1} {2} {3} {4}", "Total".LimitLength(9), "Total".LimitLength(12), totalPaymentTotal.FormatCurrency(cultureString).LimitLengthNumber(10), totalUserAmount.FormatCurrency(cultureString).LimitLengthNumber(10), (totalUserAmount - totalPaymentTotal).FormatCurrency(cultureString).LimitLengthNumber(10)),
                        string.Format("[{1}!11] {2} {3} {4}", "Total".LimitLength(9), "Total".LimitLength(11), totalPaymentTotal.FormatCurrency(cultureString), totalUserAmount.FormatCurrency(cultureString), (totalUserAmount - totalPaymentTotal).FormatCurrency(cultureString)),
                        value: totalPaymentTotal,
                        overIsBlindFlag: false,
                        showInRestrictedView: false);

                    // Replaces eventLogDetail with the recorded total and the counted total. The
                    // counted figure uses decimal.ToString rather than FormatCurrency.
                    eventLogDetail = totalPaymentTotal.FormatCurrency(cultureString);
                    eventLogDetail = eventLogDetail + "/" + totalUserAmount.ToString();
                }
                else
                {
                    // Reached when there are neither receipts nor counted totals.
                    eventLogDetail = 0.0m.FormatCurrency(cultureString);
                    eventLogDetail = eventLogDetail + "/" + 0;
                }

                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
            }

            // The refund summary prints whenever any receipt has Refund status, whatever options
            // were passed.
            if (receipts != null && receipts.Any(e => e.StatusInd == (int)ReceiptStatus.Refund))
            {
                var refundCount = receipts.Where(e => e.StatusInd == (int)ReceiptStatus.Refund).Count();
                // Refund amounts are summed and negated, so refunds of -5.00 and -3.00 print a
                // total of 8.00. The doubled braces in the format produce the literal text
                // {Refunds Total}.
                var refundTotal = receipts.Where(e => e.StatusInd == (int)ReceiptStatus.Refund).Sum(e => e.Amount) * -1;

                posReadingsData.InsertReadingDetail(readingId,
                    sequenceId++,
                    string.Format("{{Refunds Total}} {0} {1}", refundCount.ToString().LimitLengthNumber(7), refundTotal.FormatCurrency(cultureString).LimitLengthNumber(13)),
                    string.Format("[{{Refunds Total}}!16] [{0}!-5] {1}", refundCount, refundTotal.FormatCurrency(cultureString)),
                    value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
            }

            // The amount entered for the till is always printed, with showInRestrictedView set to
            // true.
            posReadingsData.InsertReadingDetail(readingId, sequenceId++,
                string.Format("User Entered Total     {0}", amount.FormatCurrency(cultureString).LimitLengthNumber(13)),
                string.Format("[{{User Entered Total}}!23]       {0}", amount.FormatCurrency(cultureString)),
                value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);

            // The overall variance compares the entered amount with banked payments only. Entered
            // 100.00 against banked 98.50 gives 1.50; with no receipts, the variance is the whole
            // entered amount.
            variance = amount - totalPaymentAmount;

            // Appends the reference, entered amount and variance to whichever summary was written
            // last, giving the slash-separated text stored at the end.
            eventLogDetail = eventLogDetail + "/" + reference + "/" + amount.FormatCurrency(cultureString) + "/" + variance.FormatCurrency(cultureString);

            decimal absoluteVariance = Math.Abs(variance);

            // Exactly one of these five branches runs, checked in order. With an allowance of
            // 2.00: a variance of 0 without the method flag prints no variance, and 0 with the
            // flag adds a method-variance line. A variance of 1.50 prints acceptable, plus the
            // method line if flagged. A variance of -3.00 prints unacceptable, with no method line
            // even when flagged.
            if (absoluteVariance == 0 && !hasPaymentMethodVariance)
            {
                // The two zero branches print a literal zero; the other branches print the signed
                // variance.
                posReadingsData.InsertReadingDetail(readingId, sequenceId++,
                    string.Format("Variance               {0}", 0.0m.FormatCurrency(cultureString).LimitLengthNumber(13)),
                    string.Format("[{{Variance}}!23]    {0}", 0.0m.FormatCurrency(cultureString)),
                    variance, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "There is no variance", "[{There is no variance}]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
            }
            else if (absoluteVariance == 0 & hasPaymentMethodVariance)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++,
                    string.Format("Variance               {0}", 0.0m.FormatCurrency(cultureString).LimitLengthNumber(13)),
                    string.Format("[{{Variance}}!23]    {0}", 0.0m.FormatCurrency(cultureString)),
                    variance, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "There is no overall variance", "[{There is no variance}]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "There is a Payment Method variance", "[{There is a Payment Method variance}]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
            }
            else if (absoluteVariance <= lowVarianceAmount & hasPaymentMethodVariance)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++,
                    string.Format("Variance               {0}", variance.FormatCurrency(cultureString).LimitLengthNumber(13)),
                    string.Format("[{{Variance}}!23]    {0}", variance.FormatCurrency(cultureString)),
                    variance, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "There is an acceptable variance", "[{THERE IS AN ACCEPTABLE VARIANCE}]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "There is a Payment Method variance", "[{There is a Payment Method variance}]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
            }
            else if (absoluteVariance <= lowVarianceAmount)
            {
                posReadingsData.InsertReadingDetail(readingId, sequenceId++,
                    string.Format("Variance               {0}", variance.FormatCurrency(cultureString).LimitLengthNumber(13)),
                    string.Format("[{{Variance}}!23]    {0}", variance.FormatCurrency(cultureString)),
                    variance, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "There is an acceptable variance", "[{THERE IS AN ACCEPTABLE VARIANCE}]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
            }
            else if (absoluteVariance > lowVarianceAmount)
            {
                // Any variance beyond the allowance, positive or negative, lands here. This
                // condition is the complement of the one before it, so every case ends with a
                // message.
                posReadingsData.InsertReadingDetail(readingId, sequenceId++,
                    string.Format("Variance               {0}", variance.FormatCurrency(cultureString).LimitLengthNumber(13)),
                    string.Format("[{{Variance}}!23]    {0}", variance.FormatCurrency(cultureString)),
                    variance, false, false);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, "THERE IS AN UNACCEPTABLE VARIANCE", "[{THERE IS AN UNACCEPTABLE VARIANCE}]", value: 0.0m, overIsBlindFlag: false, showInRestrictedView: true);
                posReadingsData.InsertReadingDetail(readingId, sequenceId++, string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
            }

            // Optionally appends the site's earlier readings from its last Z reading onwards.
            if (showReadings)
            {
                // to is still null here, so the listing has no upper bound.
                DateTime? lastReadingsEDateTime = to;
                // The listing starts at the site's last Z reading end time, or at 1 January 2000
                // when there is none.
                LastPOSReadingDate lastPosReadingInfo = posReadingsData.GetLastPOSZReadingDate(siteId);
                DateTime lastZReadingsEDateTime = lastPosReadingInfo != null ? lastPosReadingInfo.EDateTime : new DateTime(2000, 01, 01, 0, 0, 0);

                List<Readings> listReadings = posReadingsData.GetReadings(lastZReadingsEDateTime, lastReadingsEDateTime, null, null, siteId, null);

                foreach (var item in listReadings)
                {
                    // Skips the reading being generated, so it does not list itself.
                    if (item.ReadingId == readingId)
                        continue;

                    // Each earlier reading adds seven rows: a blank line, then its date, type,
                    // details, site, user and PC id. A null Details or PCID prints as empty text.
                    posReadingsData.InsertReadingDetail(readingId,
                        sequenceId++,
                        string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);

                    posReadingsData.InsertReadingDetail(readingId,
                        sequenceId++,
                        string.Format("{0} : {1}", "Date".LimitLength(13), item.RunDate.ToString(dateFormat)),
                        string.Format("[{{Date}}!13] {0}", item.RunDate.ToString(dateFormat)),
                        value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);

                    posReadingsData.InsertReadingDetail(readingId,
                        sequenceId++,
                        string.Format("{0} : {1}", "Reading".LimitLength(13), item.ReadingType.ToString()),
                        string.Format("[{{Reading}}!13] {0}", item.ReadingType.ToString()),
                        value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);

                    posReadingsData.InsertReadingDetail(readingId,
                        sequenceId++,
                        string.Format("{0} : {1}", "Details".LimitLength(13), item.Details ?? ""),
                        string.Format("[{{Details}}!13] {0}", item.Details ?? ""),
                        value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);

                    posReadingsData.InsertReadingDetail(readingId,
                        sequenceId++,
                        string.Format("{0} : {1}", "SiteID".LimitLength(13), item.SiteId),
                        string.Format("[{{SiteID}}!13] {0}", item.SiteId),
                        value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);

                    posReadingsData.InsertReadingDetail(readingId,
                        sequenceId++,
                        string.Format("{0} : {1}", "UserID".LimitLength(13), item.UserId),
                        string.Format("[{{UserID}}!13] {0}", item.UserId),
                        value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);

                    posReadingsData.InsertReadingDetail(readingId,
                        sequenceId++,
                        string.Format("{0} : {1}", "PCID".LimitLength(13), item.PCID.HasValue ? item.PCID.ToString() : ""),
                        string.Format("[{{PCID}}!13] {0}", item.PCID.HasValue ? item.PCID.ToString() : ""),
                        value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);

                }
                // Closing blank row, written even when no earlier readings are found.
                posReadingsData.InsertReadingDetail(readingId,
                                sequenceId++,
                                string.Empty, string.Empty, value: 0.0m, overIsBlindFlag: false, showInRestrictedView: false);
            }

            // The final event log summary is stored on the reading after every detail row has been
            // written. The same text also goes back to the caller through eventLogDetail.
            posReadingsData.UpdateReadingDetails(readingId, eventLogDetail);
            return readingId;
        }

        /// <summary>
        /// Remove a record lock based on site.
        /// </summary>
        /// <param name="siteId">The site Id of the lock item to remove.</param>
        public void RemoveRecordLock(string siteId)
        {
            GetRecordLockData(); //ensure RecordLockProvider is instantiated
            // Uses the same site-only key that GenerateZReading takes.
            RecordLockData.DeleteRecordLock(siteId, "Z Reading");
        }

        /// <summary>
        /// Remove a record lock based on site and user.
        /// </summary>
        /// <param name="siteId">The site Id of the lock item to remove.</param>
        /// <param name="userId">The user Id of the lock item to remove.</param>
        public void RemoveRecordLock(string siteId, string userId)
        {
            GetRecordLockData(); //ensure RecordLockProvider is instantiated
            // Builds the same "User Shift Reading:" key from userId that GenerateUserShiftReading
            // uses.
            RecordLockData.DeleteRecordLock(siteId, "User Shift Reading:" + userId);
        }

        /// <summary>
        /// Remove a record lock based on site and PC.
        /// </summary>
        /// <param name="siteId">The site Id of the lock item to remove.</param>
        /// <param name="pcId">The PC Id of the lock item to remove.</param>
        public void RemoveRecordLock(string siteId, int pcId)
        {
            GetRecordLockData(); //ensure RecordLockProvider is instantiated
            // Builds the terminal key from pcId, matching a lock taken with that value as forPCId.
            RecordLockData.DeleteRecordLock(siteId, "Terminal Reading:" + pcId);
        }

        /// <summary>
        /// Get a reading that can be given to the printing driver.
        /// </summary>
        /// <param name="readingId">The id of the reading.</param>
        /// <param name="isBlind">Whether the reading is locked down.</param>
        /// <returns>List of Readings as a string list, one line per reading.</returns>
        public string GetReadingDetailsForPrinting(int readingId, bool isBlind = false)
        {
            IPOSReadingsData ipData = GetPOSReadingsData();
            // Sets IsBlind on the shared store first, and the value stays set for later calls.
            ipData.IsBlind = isBlind;
            List<ReadingDetails> readings = ipData.GetReadingDetails(readingId);
            // Only PrintLine is used, and rows keep the order GetReadingDetails returns them in.
            List<string> printedReadingDetails = readings.Select(e => e.PrintLine).ToList();
            StringBuilder printData = new StringBuilder();

            // AppendLine ends every line, including the last, with Environment.NewLine. An empty
            // list gives an empty result.
            foreach (string printedReadingDetail in printedReadingDetails)
            {
                printData.AppendLine(printedReadingDetail);
            }

            string printDataString = printData.ToString();

            return printDataString;
        }

        /// <summary>
        /// Get details of a reading.
        /// </summary>
        /// <param name="readingId">The id of the reading.</param>
        /// <returns>Readings.</returns>
        public Readings GetReading(int readingId)
        {
            var ipData = GetPOSReadingsData();
            // Passes straight through to the data store without setting IsBlind, so the last value
            // set by another method stays in effect.
            return ipData.GetReading(readingId);
        }

        /// <summary>
        /// Get all archived readings.
        /// </summary>
        /// <param name="lastNoOfDays">Number of days to count back.</param>
        /// <param name="siteId">The id of the site.</param>
        /// <param name="isBlind">Whether the reading is locked down.</param>
        /// <returns>List of Readings.</returns>
        public List<Readings> GetArchivedReading(int lastNoOfDays, string siteId, bool isBlind = false)
        {
            var ipData = GetPOSReadingsData();
            // Sets IsBlind before the lookup, as GenerateReading does.
            ipData.IsBlind = isBlind;
            return ipData.GetArchivedReading(lastNoOfDays, siteId);
        }

        /// <summary>
        /// Deletes the reading from the database.
        /// </summary>
        /// <param name="readingId">The id of the reading to delete.</param>
        public void DeleteReading(int readingId)
        {
            var ipData = GetPOSReadingsData();
            // Deletion is left entirely to the data store. Any record lock for the site is not
            // touched.
            ipData.DeleteReading(readingId);
        }

        /// <summary>
        /// Marks reading to show as cannot use this to run
        /// another Z Reading i.e. once Eod process has run
        /// any further Z Readings will have no return from this.
        /// </summary>
        /// <param name="readingId">The id of the reading.</param>
        public void MarkFinalReading(int readingId)
        {
            var ipData = GetPOSReadingsData();
            // Delegates to the data store, which records the reading as final.
            ipData.MarkFinalReading(readingId);
        }

        /// <summary>
        /// Is a Z Reading allowed to be generated?
        /// </summary>
        /// <param name="startTime">Start time of the shift.</param>
        /// <param name="endTime">End time of the shift.</param>
        /// <returns>True if a Z Reading can take place.</returns>
        public bool IsZReadingAllowed(DateTime startTime, DateTime endTime)
        {
            // Uses CurrentTime, so startTime and endTime must carry DateTime.MinValue's date. When
            // the start is after the end (22:00–06:00), the window wraps midnight: 23:30 and 05:00
            // are allowed, 12:00 is not. Otherwise both ends are inclusive, so for 08:00–18:00
            // exactly 18:00 is allowed.
            return startTime > endTime ? this.CurrentTime <= endTime || this.CurrentTime >= startTime : this.CurrentTime <= endTime && this.CurrentTime >= startTime;
        }

        /// <summary>
        /// Clear all payments of basket at eod
        /// as all server information is in GMT
        /// and end of day is based on pc timezone
        /// </summary>
        /// <param name="siteId">The site Id of the lock item to remove.</param>
        public void ClearBasketContentsAtEOD(string siteId)
        {
            var ipData = GetPOSReadingsData();
            // Delegates to the data store for the given site.
            ipData.ClearBasketContentsAtEOD(siteId);
        }
    }
}
