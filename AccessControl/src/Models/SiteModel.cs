/*
 * Holds a site's id with descriptions in the main language and a second language.
 */
using System;

namespace AccessControl.Models
{
    public class SiteModel
    {
        public String SiteId { get; set; }
        public String SiteDescription { get; set; }
        public String SiteSecondLanguageDescription { get; set; }
    }
}
