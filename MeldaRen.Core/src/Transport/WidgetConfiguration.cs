using System.Collections.Generic;
using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.
using MeldaRen.Core.Constants;


namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Holds all configuration items for a single widget type.
    /// </summary>
    public class WidgetConfiguration
    {
        public int WidgetTypeId { get; set; }
        public List<ConfigurationItem> Configurations { get; set; }
    }
}
