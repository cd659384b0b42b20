/*
 * Describes an email template and gathers its per-language EmailContent entries in one list,
 * alongside status, email type name and flags.
 */
using System.Collections.Generic;
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Represents the email content and template id
    /// </summary>
    public class EmailTemplate
    {
        /// <summary>
        /// A new template reports NotFound and holds an empty, non-null content list, so callers
        /// can add entries without a null check.
        /// </summary>
        public EmailTemplate()
        {
            this.Status = EmailTemplateStatus.NotFound;
            this.EmailContents = new List<EmailContent>();
        }

        public int TemplateId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }            
        public List<EmailContent> EmailContents { get; set; }
        public EmailTemplateStatus Status { get; set; }
        public string EmailTypeName { get; set; }
        public bool Enabled { get; set; }
        public bool IsAttachment { get; set; }
    }
}
