/*
 * Carries the price quote for a booking across a service boundary: an optional price, a
 * description, an activity type, an optional detail object and an error message. Each value sits
 * in a private field behind a plain property marked DataMember, so all five travel with the data
 * contract.
 */
using MeldaRen.Core.Constants.Activity;
using MeldaRen.Core.Transport.ResultObjects;
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// This is a data object that will be used to hold information with regards to the pricr of a booking
    /// </summary>
    [DataContract()]
    public class BookingPriceInfo
    {
        /// <summary>
        /// Sets ActivityType to Unspecified and ErrorMessage to an empty string, so a new instance
        /// never returns null for either, while Price, Description and the detail stay null.
        /// DataContractSerializer does not run this constructor when it deserializes, so these
        /// defaults hold only for objects built in code.
        /// </summary>
        public BookingPriceInfo()
        {
            _activityType = ActivityType.Unspecified;
            _errorMessage = string.Empty;
        }

        #region Fields

        private string _errorMessage;
        private ActivityType _activityType;
        private decimal? _price;
        private string _description;
        private BookingPriceInfoDetails _bookingPriceInfoDetails;

        #endregion Fields

        #region Properties
        [DataMember]
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
            }
        }

        [DataMember]
        public ActivityType ActivityType
        {
            get
            {
                return _activityType;
            }
            set
            {
                _activityType = value;
            }
        }

        [DataMember]
        public decimal? Price
        {
            get
            {
                return _price;
            }
            set
            {
                _price = value;
            }
        }

        [DataMember]
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        [DataMember]
        public BookingPriceInfoDetails BookingPriceInfoDetail
        {
            get
            {
                return _bookingPriceInfoDetails;
            }
            set
            {
                _bookingPriceInfoDetails = value;
            }
        }
        #endregion
    }
}
