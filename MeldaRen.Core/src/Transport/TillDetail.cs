using System;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// One cell of a till layout grid, placed at Col and Row and spanning ColSize by RowSize cells.
    /// </summary>
    public class TillDetail
    {
        /// <summary>
        /// ID of each element
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Each item belongs to a Till
        /// </summary>
        public Till Till { get; set; }

        /// <summary>
        /// colomn.
        /// </summary>
        public int Col { get; set; }
        /// <summary>
        /// Row
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// ColSize of each element
        /// </summary>
        public int ColSize { get; set; }
        /// <summary>
        /// Row size of each element
        /// </summary>
        public int RowSize { get; set; }

        /// <summary>
        /// vale id of each element of till , Product id , recipe id, discount id , poupup id , group id
        /// </summary>
        public string ValueId { get; set; }
        /// <summary>
        /// element till type  id (group,product ,recipe, 
        /// </summary>
        public int TillItemTypeId { get; set; }
        /// <summary>
        /// Element Till Type name (group,product,combo,part payment etc)
        /// </summary>
        public string TillItemTypeName { get; set; }
        /// <summary>
        /// Element Description (Text)
        /// </summary>
        public string TillItemTypeDescription { get; set; }

        /// <summary>
        /// Is Item Property
        /// </summary>
        public bool IsLookup { get; set; }
        /// <summary>
        /// Is the Item of an element that have price
        /// </summary>
        public bool IsItem { get; set; }

        /// <summary>
        /// Widget and presentation ids are nullable because not every item type has a widget or
        /// presentation.
        /// </summary>
        public int? WidgetTypeId { get; set; }
        public int? PresentationTypeId { get; set; }
        public string WidgetType { get; set; }
        public string PresentationType { get; set; }
        public string ItemDesc { get; set; }
        public string BackColor { get; set; }
        public string TextColor { get; set; }
        public bool IsColorable { get; set; }
        /// <summary>
        /// Nullable, so cells without an explicit order must be handled by the consumer.
        /// </summary>
        public int? DisplayOrder { get; set; }
        public bool isMultiTabbed { get; set; }
        public bool IsMandatory { get; set; }
    }
}
