/*
 * One setting for a widget type within a workflow type: its data type, name, current and default
 * value, control kind, order, whether it is required, and a pattern with an error message. It
 * carries the same setting fields as ConfigurationItem except the lookup list, and adds
 * WorkflowType and WidgetTypeId.
 */
using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.
using MeldaRen.Core.Constants;


namespace MeldaRen.Core.Transport
{
    public class WidgetConfig
    {
        public WorkflowType WorkflowType { get; set; }
        public int WidgetTypeId { get; set; }
        public ConfigDataType ConfigDataType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }
        public int Length { get; set; }
        public ControlType ControlType { get; set; }
        public int Sequence { get; set; }
        public bool IsMandatory { get; set; }
        public string ValidationRegex { get; set; }
        public string ErrorMessage { get; set; }
        public string CustomActions { get; set; }        
    }
}
