/*
 * Names account write actions; Upsert is pinned to 3, so the value 2 has no name.
 */
namespace MeldaRen.Core.HelperClasses.Enums
{
    public enum AccountAction
    {
        Insert,
        Update,
        Upsert = 3
    }
}
