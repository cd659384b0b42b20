/*
 * Describes one kind of item that can be placed on a till, with its widget and presentation types
 * and lookup and item flags.
 */
using System;
using System.Web;

namespace AccessControl.Models
{
    public class TillItemType
    {
        public Int32 TillItemTypeId { get; set; }
        public String TillItemTypeName { get; set; }
        public String TillItemTypeDescription { get; set; }
        public Boolean IsLookup { get; set; }
        public String WidgetType { get; set; }
        public String PresentationType { get; set; }
        public Boolean IsItem { get; set; }
    }
}
