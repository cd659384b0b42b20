/*
 * Describes a party booking's size, whether the key bookee is included, and add-ons that each give
 * a price level and a number of people.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class PartyBooking
    {
        public bool IncludeKeyBookee { get; set; }
        public int PartySize { get; set; }
        public IEnumerable<Addon> Addons { get; set; }
    }

    public class Addon
    {
        public string PriceLevelId { get; set; }
        public int NumberOfPeople { get; set; }
    }
}
