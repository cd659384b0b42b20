/*
 * Groups four unvalidated string identifiers: site, site group, status groups and user; each may
 * be left null.
 */
using System;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data
{
    public class Qualifier
    {
        public String SiteId { get; set; }
        public String SiteGroupId { get; set; }
        public String StatusGroupIds { get; set; }
        public String UserId { get; set; }
    }
}
