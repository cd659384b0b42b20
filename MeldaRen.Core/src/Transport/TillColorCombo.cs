/*
 * Pairs a background colour string with a text colour string.
 */
namespace MeldaRen.Core.Transport
{
    public class TillColorCombo
    {
        public string BackColor { get; set; }

        public string TextColor { get; set; }
    }
}
