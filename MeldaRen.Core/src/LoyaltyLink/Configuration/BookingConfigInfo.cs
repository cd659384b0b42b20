/*
 * Serializable holder for booking cut-off settings tied to a site and an area, all kept as
 * strings. Under XmlSerializer, BookingsCutOffPeriod is read from an XML attribute of that name.
 * The other public properties map to child elements named after each property.
 */
using System;
using System.Xml.Serialization;

namespace MeldaRen.Core.LoyaltyLink.Configuration
{
    [Serializable]
    public class BookingConfigInfo
    {
        /// <summary>
        /// Only this field starts as string.Empty. The other five stay null until they are set or
        /// deserialized.
        /// </summary>
        string _bookingsCutOffPeriod = string.Empty;
        string _bookingsCutOffType;
        string _cancellationCutOffPeriod;
        string _moveCutOffPeriod;
        string _siteId;
        string _areaId;

        [XmlAttribute("BookingsCutOffPeriod")]
        public string BookingsCutOffPeriod
        {
            get { return _bookingsCutOffPeriod; }
            set { _bookingsCutOffPeriod = value; }
        }


        public string BookingsCutOffType
        {
            get { return _bookingsCutOffType; }
            set { _bookingsCutOffType = value; }
        }


        public string CancellationCutOffPeriod
        {
            get { return _cancellationCutOffPeriod; }
            set { _cancellationCutOffPeriod = value; }
        }

        public string MoveCutOffPeriod
        {
            get { return _moveCutOffPeriod; }
            set { _moveCutOffPeriod = value; }
        }


        public string SiteId
        {
            get { return _siteId; }
            set { _siteId = value; }
        }

        public string AreaId
        {
            get { return _areaId; }
            set { _areaId = value; }
        }

    }
}
