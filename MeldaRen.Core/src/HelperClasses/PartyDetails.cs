/*
 * Plain holder for a price level id and an optional maximum number of people.
 */
using MeldaRen.Core.Transport.ResultObjects;

namespace MeldaRen.Core.HelperClasses
{
    public class PartyDetails
    {
        public string PriceLevelId;
        public int? MaxNumberOfPeople;
    }
}
