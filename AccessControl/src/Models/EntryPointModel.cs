/*
 * Holds an entry point's id and description along with its site's id and description; the property
 * names are lower-case.
 */
using System;

namespace AccessControl.Models
{
    public class EntryPointModel
    {
        public String id { get; set; }      
        public String description { get; set; }
		public string siteId { get; set; }
		public string siteDescription { get; set; }
    }
}
