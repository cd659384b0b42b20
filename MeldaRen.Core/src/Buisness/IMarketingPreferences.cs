/*
 * Declares a single marketing preferences update taking a parameters object and returning a bool.
 */
namespace MeldaRen.Core.Buisness
{
    using MeldaRen.Core.Data;
    using MeldaRen.Core.Data.BaseObjects;

    public interface IMarketingPreferences : IBaseDataObject
    {
        bool UpdateMarkettingPreferences(MarketingPreferencesParameters parameters);
    }
}
