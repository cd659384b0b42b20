/*
 * Places one item on a till layout by row, column and span, and names its item type, widget and
 * presentation.
 */
using System;

namespace AccessControl.Models
{
    public class TillDetail
    {
        public Int32 Id { get; set; }
        /// <summary>
        /// TillManager's mappings never set this back-reference.
        /// </summary>
        public Till Till { get; set; }
        public Int32 Col { get; set; }
        public Int32 Row { get; set; }
        public Int32 ColSize { get; set; }
        public Int32 RowSize { get; set; }
        public String ValueId { get; set; }
        public Int32 TillItemTypeId { get; set; }

        public String TillItemTypeName { get; set; }
        public String TillItemTypeDescription { get; set; }
        public Boolean IsLookup { get; set; }

        /// <summary>
        /// Both ids are nullable, so an item can have no widget type or presentation type id.
        /// </summary>
        public Int32? WidgetTypeId { get; set; }
        public Int32? PresentationTypeId { get; set; }
        public String PresentationType { get; set; }
        public String WidgetType { get; set; }
        public String Description { get; set; }
        public Boolean IsItem { get; set; }
    }
}
