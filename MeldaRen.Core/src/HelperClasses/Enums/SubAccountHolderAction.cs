/*
 * Actions on a sub-account holder; Insert and Update take 0 and 1, then Upsert 3 and Delete 4, so
 * 2 has no name.
 */
namespace MeldaRen.Core.HelperClasses.Enums
{
    public enum SubAccountHolderAction
    {
        Insert,
        Update,
        Upsert = 3,
        Delete = 4
    }
}
