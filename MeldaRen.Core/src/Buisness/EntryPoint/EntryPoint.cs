/*
 * Holds the configuration of one entry point and converts between swipe types and their decoder
 * prefix strings. A populated instance comes from the constructor that takes an EntryPointDetails.
 * That constructor copies the values into private fields through SetDetails. It then builds the
 * Infringements object from the same details and the Restrictions object from the entry point id
 * that SetDetails has just set. The other constructors leave those two objects null. The static
 * GetSwipeDecoderPrefix and GetSwipeType map a SwipeType to a two-character code plus a two-digit
 * reader number, and back again using only the first two characters.
 */
using MeldaRen.Core.Buisness.BaseObjects;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Buisness.EntryPoint
{
    /// <summary>
    /// Business object for one entry point. Every property is a plain read/write pass-through to
    /// its backing field except Restrictions and Infringements, which are read-only and are set
    /// only by the details constructor.
    /// </summary>
    public class EntryPoint : BaseBusinessObject
    {
        #region Private Fields
        private string _BookingEndingSoundFileName;
        private int _BookingSwipeGracePeriod;
        /// <summary>
        /// Filled from the details' BookingsExitSwipeGracePeriod, whose name differs from this
        /// field's, so a search by name alone will miss the mapping.
        /// </summary>
        private int _BookingExitGracePeriod;
        private bool _ignoreInfringements;
        private string _Description;
        private bool _DisplayFullScreenMugshotInd;
        private bool _DisplayPOSInd;
        private bool _DisplayReceptionInd;
        /// <summary>
        /// A byte, so the value is limited to 0 through 255; the same holds for _CrcDoorOpenTime.
        /// </summary>
        private byte _DoormanCode;
        private int _DuplicateSwipeDuration;
        private int _DuplicateSwipeScope;
        private string _EntryAllowedSoundFileName;
        private string _EntryDeniedSoundFileName;
        private string _EntryInfPLSoundFileName;
        private string _EquipmentLocationId;
        private bool _ExitPointInd;
        /// <summary>
        /// Besides identifying the entry point, this id is the key the details constructor hands to
        /// Restrictions, so it has to be set before that object is built.
        /// </summary>
        private string _EntryPointId;
        private bool _OpenDoorsForDuplicateSwipes;
        private bool _RecordAttendance;
        private string _SiteId;
        private string _SwipeDecoderPrefix;
        private byte _CrcDoorOpenTime;
        private BarrierDevice _BarrierDevice;
        private int _CrcSlaveNo;
        /// <summary>
        /// These EntrypointResponse settings are written by SetDetails and have no property in this
        /// class.
        /// </summary>
        private MeldaRen.Core.Constants.EntrypointResponse _PrimaryLinkUnpaidSalesInvoices;
        private MeldaRen.Core.Constants.EntrypointResponse _RestrictedSitesInd;
        private MeldaRen.Core.Constants.EntrypointResponse _UnpaidSalesInvoicesInd;
        private MeldaRen.Core.Constants.EntrypointResponse _RestrictedProductInd;
        private MeldaRen.Core.Constants.EntrypointResponse _RestrictedSubscriptionInd;
        private MeldaRen.Core.Constants.EntrypointResponse _InvalidEntryTimeInd;
        private MeldaRen.Core.Constants.EntrypointResponse _MessagesInd;
        private MeldaRen.Core.Constants.EntrypointResponse _MessagesOfficeInd;
        private MeldaRen.Core.Constants.EntrypointResponse _NoSubscriptionInd;
        private MeldaRen.Core.Constants.EntrypointResponse _ExpiredSubscriptionInd;
        private bool _ApplyToAllCardIDs;
        #endregion

        #region Exposed Fields
        public bool ApplyToAllCardIDs
        {
            get
            {
                return _ApplyToAllCardIDs;
            }
            set
            {
                _ApplyToAllCardIDs = value;
            }
        }

        /// <summary>
        /// The sound file names are stored exactly as given; nothing here checks that a file exists
        /// or that the name is non-empty.
        /// </summary>
        public string BookingEndingSoundFileName
        {
            get
            {
                return _BookingEndingSoundFileName;
            }
            set
            {
                _BookingEndingSoundFileName = value;
            }
        }

        public int BookingSwipeGracePeriod
        {
            get
            {
                return _BookingSwipeGracePeriod;
            }
            set
            {
                _BookingSwipeGracePeriod = value;
            }
        }

        public int BookingExitGracePeriod
        {
            get
            {
                return _BookingExitGracePeriod;
            }
            set
            {
                _BookingExitGracePeriod = value;
            }
        }

        public bool IgnoreInfringements
        {
            get
            {
                return _ignoreInfringements;
            }
            set
            {
                _ignoreInfringements = value;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }

        public bool DisplayFullScreenMugshotInd
        {
            get
            {
                return _DisplayFullScreenMugshotInd;
            }
            set
            {
                _DisplayFullScreenMugshotInd = value;
            }
        }

        public bool DisplayPOSInd
        {
            get
            {
                return _DisplayPOSInd;
            }
            set
            {
                _DisplayPOSInd = value;
            }
        }

        public bool DisplayReceptionInd
        {
            get
            {
                return _DisplayReceptionInd;
            }
            set
            {
                _DisplayReceptionInd = value;
            }
        }

        public byte DoormanCode
        {
            get
            {
                return _DoormanCode;
            }
            set
            {
                _DoormanCode = value;
            }
        }

        public int DuplicateSwipeDuration
        {
            get
            {
                return _DuplicateSwipeDuration;
            }
            set
            {
                _DuplicateSwipeDuration = value;
            }
        }

        public int DuplicateSwipeScope
        {
            get
            {
                return _DuplicateSwipeScope;
            }
            set
            {
                _DuplicateSwipeScope = value;
            }
        }

        public string EntryAllowedSoundFileName
        {
            get
            {
                return _EntryAllowedSoundFileName;
            }
            set
            {
                _EntryAllowedSoundFileName = value;
            }
        }

        public string EntryDeniedSoundFileName
        {
            get
            {
                return _EntryDeniedSoundFileName;
            }
            set
            {
                _EntryDeniedSoundFileName = value;
            }
        }

        public string EntryInfPLSoundFileName
        {
            get
            {
                return _EntryInfPLSoundFileName;
            }
            set
            {
                _EntryInfPLSoundFileName = value;
            }
        }

        public string EquipmentLocationId
        {
            get
            {
                return _EquipmentLocationId;
            }
            set
            {
                _EquipmentLocationId = value;
            }
        }

        public bool ExitPointInd
        {
            get
            {
                return _ExitPointInd;
            }
            set
            {
                _ExitPointInd = value;
            }
        }

        public string EntryPointId
        {
            get
            {
                return _EntryPointId;
            }
            set
            {
                _EntryPointId = value;
            }
        }

        public bool OpenDoorsForDuplicateSwipes
        {
            get
            {
                return _OpenDoorsForDuplicateSwipes;
            }
            set
            {
                _OpenDoorsForDuplicateSwipes = value;
            }
        }

        public bool RecordAttendance
        {
            get
            {
                return _RecordAttendance;
            }
            set
            {
                _RecordAttendance = value;
            }
        }

        public string SiteId
        {
            get
            {
                return _SiteId;
            }
            set
            {
                _SiteId = value;
            }
        }

        public string SwipeDecoderPrefix
        {
            get
            {
                return _SwipeDecoderPrefix;
            }
            set
            {
                _SwipeDecoderPrefix = value;
            }
        }

        public byte CrcDoorOpenTime
        {
            get
            {
                return _CrcDoorOpenTime;
            }
            set
            {
                _CrcDoorOpenTime = value;
            }
        }

        /// <summary>
        /// The getter returns the stored BarrierDevice value as it was set, either by SetDetails or
        /// by this setter.
        /// </summary>
        public BarrierDevice BarrierDevice
        {
            get
            {
                return _BarrierDevice;
            }
            set
            {
                _BarrierDevice = value;
            }
        }

        public int CrcSlaveNo
        {
            get
            {
                return _CrcSlaveNo;
            }
            set
            {
                _CrcSlaveNo = value;
            }
        }

        /// <summary>
        /// Null unless the object was built from an EntryPointDetails; there is no setter, so an
        /// instance made by another constructor cannot attach one later.
        /// </summary>
        public MeldaRen.Core.Buisness.EntryPoint.Restrictions Restrictions
        {
            get
            {
                return _restrictions;
            }
        }

        /// <summary>
        /// Built from the same EntryPointDetails as the rest of the fields; null for the
        /// parameterless and connection-string constructors.
        /// </summary>
        public MeldaRen.Core.Buisness.EntryPoint.Infringements Infringements
        {
            get
            {
                return _infringements;
            }
        }
        #endregion

        #region Private Members
        /// <summary>
        /// Only the details constructor replaces these nulls.
        /// </summary>
        private MeldaRen.Core.Buisness.EntryPoint.Restrictions _restrictions = null;
        private MeldaRen.Core.Buisness.EntryPoint.Infringements _infringements = null;
        #endregion
        
        #region Constructors
        /// <summary>
        /// Leaves every field of this class at its default: null strings, zero numbers, false
        /// flags, and null Restrictions and Infringements.
        /// </summary>
        public EntryPoint()
        {
            Reset();
        }

        /// <summary>
        /// Passes the connection string to the base object; the entry point fields stay at their
        /// defaults until set through the properties.
        /// </summary>
        public EntryPoint(string connectionString) : base(connectionString)
        {
            Reset();
        }

        /// <summary>
        /// Chains with a null IRestrictionsData, so Restrictions receives null as its data source.
        /// </summary>
        public EntryPoint(EntryPointDetails details)
            : this(details, null)
        {
        }

        public EntryPoint(EntryPointDetails details, MeldaRen.Core.Data.IRestrictionsData restrictionsData)
        {
            Reset();

            SetDetails(details);
            // SetDetails must run first because Restrictions is keyed on _EntryPointId, which is
            // still null before that call.
            _infringements = new Infringements(details);
            _restrictions = new Restrictions(_EntryPointId, restrictionsData);
        }

        #endregion

        #region Public Methods
        public void Reset()
        {
        }

        
        /// <summary>
        /// Builds a decoder prefix from a two-character code for the swipe type followed by the
        /// reader number. Examples: Lockerman with 3 gives "!L03", MembersAndProduct with 12 gives
        /// "!S12", Bookings with 7 gives "!B00".
        /// </summary>
        public static string GetSwipeDecoderPrefix(SwipeType type, byte swipeReaderPrefix)
        {
            // The reader number is cleared before formatting, so Bookings, Callplus, Connect and
            // Kiosk are always written with 00 whatever number the caller passes.
            if (type != SwipeType.MembersAndProduct && type != SwipeType.Lockerman)
                swipeReaderPrefix = 0;
            
            string prefix = string.Empty;

            // A type with no case here keeps the empty code, and because the reader number was
            // cleared above the result is just "00".
            switch (type)
            {
                case SwipeType.MembersAndProduct: prefix = "!S";
                    break;
                case SwipeType.Lockerman: prefix = "!L";
                    break;
                case SwipeType.Bookings: prefix = "!B";
                    break;
                case SwipeType.Callplus: prefix = "!V";
                    break;
                case SwipeType.Connect: prefix = "!W";
                    break;
                case SwipeType.Kiosk: prefix = "!K";
                    break;
                
            }

            // The custom format 0# pads to at least two digits but never truncates, so a reader
            // number of 150 produces three digits, for example "!S150".
            return string.Format("{0}{1:0#}", prefix, swipeReaderPrefix);
            
        }

        /// <summary>
        /// Reverses GetSwipeDecoderPrefix using only the first two characters, upper-cased, so
        /// "!l03" and "!L" both give Lockerman and any reader number is ignored.
        /// </summary>
        public static SwipeType GetSwipeType(string prefix)
        {
            if (!string.IsNullOrEmpty(prefix))
            {
                switch (prefix.Substring(0, 2).ToUpper())
                {
                    case "!S":
                        return SwipeType.MembersAndProduct;
                    case "!L":
                        return SwipeType.Lockerman;
                    case "!B":
                        return SwipeType.Bookings;
                    case "!V":
                        return SwipeType.Callplus;
                    case "!W":
                        return SwipeType.Connect;
                    case "!K":
                        return SwipeType.Kiosk;
                }
            }

            // Null, empty and unrecognised codes all fall back to MembersAndProduct, so the result
            // cannot tell a members swipe from an unknown prefix.
            return SwipeType.MembersAndProduct;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Copies the details into the fields one by one. A field added to the class needs a line
        /// here, or it stays at its default for every details-built instance.
        /// </summary>
        private void SetDetails(EntryPointDetails details)
        {
            _BookingEndingSoundFileName = details.BookingEndingSoundFileName;
            _BookingSwipeGracePeriod = details.BookingSwipeGracePeriod;
            _BookingExitGracePeriod = details.BookingsExitSwipeGracePeriod;
            _ignoreInfringements = details.IgnoreInfringements;
            _Description = details.Description;
            _DisplayFullScreenMugshotInd = details.DisplayFullScreenMugshotInd;
            _DisplayPOSInd = details.DisplayPOSInd;
            _DisplayReceptionInd = details.DisplayReceptionInd;
            _DoormanCode = details.DoormanCode;
            _DuplicateSwipeDuration = details.DuplicateSwipeDuration;
            _DuplicateSwipeScope = details.DuplicateSwipeScope;
            _EntryAllowedSoundFileName = details.EntryAllowedSoundFileName;
            _EntryDeniedSoundFileName = details.EntryDeniedSoundFileName;
            _EntryInfPLSoundFileName = details.EntryInfPLSoundFileName;
            _EquipmentLocationId = details.EquipmentLocationId;
            _ExitPointInd = details.ExitPointInd;
            _ExpiredSubscriptionInd = details.ExpiredSubscriptionInd;
            _EntryPointId = details.EntryPointId;
            _InvalidEntryTimeInd = details.InvalidEntryTimeInd;
            _MessagesInd = details.MessagesInd;
            _MessagesOfficeInd = details.MessagesOfficeInd;
            _NoSubscriptionInd = details.NoSubscriptionInd;
            _OpenDoorsForDuplicateSwipes = details.OpenDoorsForDuplicateSwipes;
            _RecordAttendance = details.RecordAttendance;
            _RestrictedProductInd = details.RestrictedProductInd;
            _RestrictedSubscriptionInd = details.RestrictedSubscriptionInd;
            _SiteId = details.SiteId;
            _SwipeDecoderPrefix = details.SwipeDecoderPrefix;
            _UnpaidSalesInvoicesInd = details.UnpaidSalesInvoicesInd;
            _CrcDoorOpenTime = details.CrcDoorOpenTime;
            _BarrierDevice = details.BarrierDevice;
            _CrcSlaveNo = details.CrcSlaveNo;
            _PrimaryLinkUnpaidSalesInvoices = details.PrimaryLinkUnpaidSalesInvoices;
            _RestrictedSitesInd = details.RestrictedSitesInd;
            _ApplyToAllCardIDs = details.ApplyToAllCardIDs;
            
            // The data state is taken from the details rather than set to a fixed value, so the
            // object reports whatever state the details carried.
            _dataState = details.DataState;
        }
        #endregion
    }
}
