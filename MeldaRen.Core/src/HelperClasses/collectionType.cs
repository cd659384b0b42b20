/*
 * A lower-case enum of two collection kinds, upfront 0 and bacsUk 1.
 */
namespace MeldaRen.Core.HelperClasses
{
    public enum collectionType { upfront, bacsUk };
}
