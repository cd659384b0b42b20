/*
 * Describes a calendar and its dated exceptions; the ICalendars provider is internal and
 * XmlIgnore'd, so XML serialisation skips it.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using MeldaRen.Core.Data;

namespace MeldaRen.Core.Transport
{
    public class CalendarDetails
    {
        public string Description { get; set; }
        public string CalendarId { get; set; }
        /// <summary>
        /// CalendarExceptions is null until a list is assigned.
        /// </summary>
        public List<CalendarExceptionDetails> CalendarExceptions { get; set; }
        public DataState DataState { get; set; }

        /// <summary>
        /// Gets or sets the {@see Data.ICalendars} data provider.
        /// </summary>
        [XmlIgnore()]
        internal ICalendars DataCalendars { get; set; }
    }
}
