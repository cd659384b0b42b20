/*
 * Extends the business booking with lists of resource product groups and product names, and gives
 * the type its own XML root name and namespace for serialization.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace MeldaRen.Core.Business
{
    [XmlRoot("BookingProduct", Namespace = "MeldaRen.Core.Buisness")]
    public class BookingProduct : Buisness.Booking
    {
        public List<ResourceProductGroup> ResourceProductGroups { get; set; }
        public List<ProductName> Products { get; set; }
    }
}
