/*
 * One step of a workflow, with its order, mode, extra info, widget type and owning workflow, plus
 * the widget's details.
 */
using MeldaRen.Core.Interfaces;
using System.Runtime.Serialization;	//// used by contracts.
using MeldaRen.Core.Transport;	// used for data transfer objects.
using MeldaRen.Core.Constants;


namespace MeldaRen.Core.Transport
{
    public class Step
    {
        public int Id { get; set; }
        public string Description { get; set; }
        public int Sequence { get; set; }
        public StepMode Mode { get; set; }
        public string AdditionalInfo { get; set; }
        public int WidgetTypeId { get; set; }
        public int WorkflowId { get; set; }
        public Widget WidgetInfo { get; set; }
    }     
}
