/*
 * Holds the inputs for Email's request constructor: site settings, recipient member, subject,
 * template path, date culture and extra recipient member IDs.
 */
using System.Collections.Generic;
using System.Web;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Utilities
{
    public class EmailRequest
    {
        public SystemConfigurations SiteConfigurations { get; set; }

        public int MemberId { get; set; }

        public string EmailSubject { get; set; }

        public string TemplatePathWithFileName { get; set; }

        public string SecondLanguageCulture { get; set; }

        /// <summary>
        /// May be null or empty; members here without a primary email are skipped.
        /// </summary>
        public List<int> ExtraReceiversIDs { get; set; }

        public EmailRequest()
        {
        }
    }
}
