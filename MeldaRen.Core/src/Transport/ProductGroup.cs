/*
 * Identifies a product group by id and description.
 */
namespace MeldaRen.Core.Transport
{
    public class ProductGroup
    {
        public string ID { get; set; }
        public string Description { get; set; }
    }
}
