/*
 * Holds the widget names for a workflow type; the list is null until assigned.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class WorkflowTypeAdditionalInfo
    {
        public List<string> AvailableWidgets { get; set; }
    }
}
