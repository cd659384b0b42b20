/*
 * Describes one configurable setting as data: its current and default value, an optional list of
 * lookup choices, the kind of input control, display order, whether it is required, and a pattern
 * with a message for checking the entry.
 */
using System.Collections.Generic;
using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.
using MeldaRen.Core.Constants;


namespace MeldaRen.Core.Transport
{
    public class ConfigurationItem
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Null unless a caller assigns it, since nothing here creates the list.
        /// </summary>
        public List<LookupItem> LookupList { get; set; }
        public string DefaultValue { get; set; }
        public int Length { get; set; }
        public ControlType ControlType { get; set; }
        public int Sequence { get; set; }
        public bool IsMandatory { get; set; }
        public string ValidationRegex { get; set; }
        public string ErrorMessage { get; set; }
        public ConfigDataType ConfigurationDataType { get; set; }
        public string CustomActions { get; set; }
    }
}
