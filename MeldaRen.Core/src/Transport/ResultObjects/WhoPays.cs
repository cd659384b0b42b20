/*
 * Each option carries a Description attribute with display text; FirstBookeePays is 0, the
 * default.
 */
using System.ComponentModel;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public enum WhoPays
    {
        [Description("First Bookee Pays")]
        FirstBookeePays = 0,
        [Description("All Bookees Pay")]
        AllBookeesPay = 1
    }
}
