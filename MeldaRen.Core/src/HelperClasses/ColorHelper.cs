/*
 * Turns an OLE color integer into an uppercase "#RRGGBB" string of its red, green and blue parts.
 */
using System.Drawing;
namespace MeldaRen.Core.HelperClasses
{
internal static class ColorHelper
{
    internal static string ColorHexConverter(int color)
    {
        Color _c = ColorTranslator.FromOle(color);
        return "#" + _c.R.ToString("X2") + _c.G.ToString("X2") + _c.B.ToString("X2");
    }
}
}
