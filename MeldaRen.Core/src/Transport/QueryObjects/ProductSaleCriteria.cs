/*
 * Serializable sale criteria: lists of site IDs, product groups and excluded department IDs, a
 * start and end date-time, a non-member flag and a user field description.
 */
using System;
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.QueryObjects
{
    [Serializable]
    public class ProductSaleCriteria
    {
        public List<string> ListOfSiteIds { get; set; }
        public List<string> ListOfProductGroups { get; set; }
        public List<string> ListOfExcludedDepartmentIds { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public bool IncludeNonMember { get; set; }
        public string UserfieldDescription { get; set; }
    }
}
