/*
 * Wraps a list of ResourceProducts as a response body.
 */
using System.Collections.Generic;
using AccessControl.Models;

namespace AccessControl.ResponseTypes
{
    public class ResourceProductsResponse
    {
        public List<ResourceProducts> ResourceProducts { get; set; }
    }
}
