/*
 * Holds one screen profile: its short and long text, its layout template id, its display order and
 * whether it is editable.
 */
namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class ScreenProfile
    {
        public int Id { get; set; }

        public string ShortDescription { get; set; }

        public string LongDescription { get; set; }

        public int LayoutTemplateId { get; set; }

        public int DisplayOrder { get; set; }

        public bool IsEditable { get; set; }
    }
}
