/*
 * Describes a kind of till item: id, name, description, widget and presentation types, the till
 * type, and flags for item, lookup, colourable and mandatory.
 */
namespace MeldaRen.Core.Transport
{
    public class TillItemType
    {
        public bool IsItem { get; set; }
        public int TillItemTypeId { get; set; }
        public string TillItemTypeName { get; set; }
        public string TillItemTypeDescription { get; set; }
        public bool IsLookup { get; set; }
        public string WidgetType { get; set; }
        public string PresentationType { get; set; }
        public TillType TypeInd { get; set; }
        public bool IsColorable { get; set; }
        public bool IsMandatory { get; set; }
    }
}
