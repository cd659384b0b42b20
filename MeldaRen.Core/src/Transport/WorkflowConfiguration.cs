using System.Collections.Generic;
using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Groups the widget configurations that belong to one workflow type.
    /// </summary>
    public class WorkflowConfiguration
    {
        public WorkflowType WorkflowType { get; set; }
        public List<WidgetConfiguration> WidgetConfigurations { get; set; }
    }
}
