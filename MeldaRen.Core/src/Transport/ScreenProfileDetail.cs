/*
 * Holds one named element of a screen profile with its presentation type, placeholder and display
 * order.
 */
namespace MeldaRen.Core.Transport
{
    public class ScreenProfileDetail
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string PresentationType { get; set; }
        public int PlaceHolder { get; set; }
        public int DisplayOrder { get; set; }
    }
}
