namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// A widget type that a workflow step can show.
    /// </summary>
    public class Widget
    {
        public int WidgetTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ModelName { get; set; }
        public string GroupName { get; set; }
        public bool IsMandatory { get; set; }
        public bool IsMultipleAllowed { get; set; }
    }
}
