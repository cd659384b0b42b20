using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A configured workflow and its steps. An Id of 0 marks a workflow not saved yet.
    /// </summary>
    public class Workflow
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public WorkflowType Type { get; set; }
        public string TypeDescription { get; set; }
        public string SiteGroupId { get; set; }
        public string SiteGroupDescription { get; set; }
        public string SuccessMessage { get; set; }
        public string AdditionalInfo { get; set; }
        public string LandingModule { get; set; }
        public bool IsSystem { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
        public List<Step> Steps { get; set; }
    }
}
