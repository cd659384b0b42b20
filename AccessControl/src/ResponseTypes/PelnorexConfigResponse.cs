/*
 * Describes a service address and its entry points, each pairing an id with an address.
 */
using System.Collections.Generic;
using AccessControl.Models;

namespace AccessControl.ResponseTypes
{
    public class PelnorexEntryPoint
    {
        /// <summary>
        /// These are public fields rather than properties, unlike the other response types.
        /// </summary>
        public string Id;
        public string Address;
    }

    public class PelnorexConfigResponse
    {
        public string ServiceAddress { get; set; }
        public List<PelnorexEntryPoint> EntryPoints { get; set; }
    }
}
