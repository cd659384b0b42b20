/*
 * Kinds of value a user field holds, explicitly numbered 0 to 8.
 */
namespace MeldaRen.Core.Constants
{
    public enum UserFieldTypeInd
    {
        Free_Format = 0,

        Options = 1,

        Date = 2,

        Numeric = 3,

        Currency = 4,

        HyperLink = 5,

        User = 6,

        Member = 7,

        CheckBox = 8
    }
}
