/*
 * Holds one business rule as strings and flags: trigger, transition, value, action with its result
 * and configuration, an active flag and an execution order. Nothing here runs it.
 */
namespace MeldaRen.Core.Transport
{
    public class BusinessRule
    {
        public int ID { get; set; }
        public string Trigger { get; set; }
        public string Transition { get; set; }
        public string Value { get; set; }
        public string Action { get; set; }
        public string ActionResult { get; set; }
        public string ActionConfig { get; set; }
        public bool IsActive { get; set; }
        public int ExecutionOrder { get; set; }
    }
}
