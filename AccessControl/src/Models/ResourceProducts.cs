/*
 * Pairs a resource product's string id with its description.
 */
using System;

namespace AccessControl.Models
{
    public class ResourceProducts
    {
        public String Id { get; set; }
        public String Description { get; set; }
    }
}
