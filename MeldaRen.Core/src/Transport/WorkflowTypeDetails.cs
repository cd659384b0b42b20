namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A workflow type; AdditionalInfo holds its settings as text (see WorkflowTypeAdditionalInfo).
    /// </summary>
    public class WorkflowTypeDetails
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string AdditionalInfo { get; set; }
    }
}
