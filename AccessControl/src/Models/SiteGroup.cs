/*
 * Pairs a site group's string id with its description.
 */
using System;

namespace AccessControl.Models
{
    public class SiteGroup
    {
        public String Id { get; set; }
        public String Description { get; set; }
    }
}
