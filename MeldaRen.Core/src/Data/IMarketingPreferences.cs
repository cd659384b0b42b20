/*
 * Declares one update of marketing preferences from a parameter object, returning a bool. The
 * interface has no access modifier, so it is internal to this assembly.
 */
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    interface IMarketingPreferences: IBaseDataObject
    {
        bool UpdateMarkettingPreferences(MarketingPreferencesParameters parameters);
    }
}
