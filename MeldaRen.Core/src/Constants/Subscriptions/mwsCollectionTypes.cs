/*
 * Collection filter: all, manual or EFT, with zero meaning all.
 */
namespace MeldaRen.Core.Constants.Subscriptions
{
    public enum mwsCollectionTypes
    {
        All = 0,
        Manual = 1,
        EFT = 2
    }
}
