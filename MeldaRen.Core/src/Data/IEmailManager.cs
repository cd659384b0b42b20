/*
 * Declares email template support: listing templates and attachments, resolving placeholder
 * mappings, and substituting them into content.
 */
using System.Collections.Generic;
using MeldaRen.Core.Data.BaseObjects;

namespace MeldaRen.Core.Data
{
    public interface IEmailManager : IBaseDataObject
    {
        /// <summary>
        /// Errors come back through the out string alongside the mappings; doNotReplacePlaceHolders
        /// defaults to false.
        /// </summary>
        List<EmailPlaceholderMapping> GetPlaceholders(EmailPlaceholderRequest request, out string error, bool doNotReplacePlaceHolders = false);
        List<EmailAttachment> GetTemplateAttachments(EmailAttachmentsRequest request);
        List<EmailTemplateDetails> GetAllTemplateDetails();
        List<EmailPlaceholderMapping> GetPlaceholderNames(EmailPlaceholderRequest request);
        /// <summary>
        /// Takes a list of mappings and the content, and returns the content as a string.
        /// </summary>
        string ReplacePlaceholders(List<EmailPlaceholderMapping> mappings, string content);
    }
}
