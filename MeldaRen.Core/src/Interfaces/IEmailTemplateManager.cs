using MeldaRen.Core.Buisness;
using MeldaRen.Core.Transport;
using System.Collections.Generic;
using System.Linq;

namespace MeldaRen.Core.Interfaces
{
    /// <summary>
    /// Stores, fetches and fills in email templates, including per-application and shared ones.
    /// </summary>
    public interface IEmailTemplateManager
    {
        /// <summary>
        /// Creates a new email template.
        /// </summary>
        /// <param name="templateName"></param>
        /// <param name="language"></param>
        /// <param name="content"></param>
        /// <param name="subject"></param>
        /// <param name="description"></param>
        /// <returns>Identifier of the newly created template.</returns>
        int CreateEmailTemplate(string templateName, string language, string content, string subject, string description = "", bool useShared = false);

        /// <summary>
        /// Updates an existing email template.
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="language"></param>
        /// <param name="content"></param>
        /// <param name="subject"></param>
        /// <returns></returns>
        bool UpdateEmailTemplate(int templateId, string language, string content, string subject);

        /// <summary>
        /// Gets the content for an email template in a specified language.
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="language"></param>
        /// <returns></returns>
        EmailTemplate GetEmailTemplate(int templateId, string language, bool useShared = false);

        /// <summary>
        /// Gets the templates.
        /// </summary>
        /// <returns></returns>
        List<EmailTemplate> GetTemplates();

        /// <summary>
        /// Updates the application or site details of an email template.
        /// </summary>
        /// <param name="appId">Unique identifier of an application or site.</param>
        /// <param name="templateId">Unique identifier of an email template.</param>
        /// <param name="areaName">New area name for the email template.</param>
        /// <param name="categoryName">New category name for the email template.</param>
        /// <param name="propKey">New prop key value for the email template.</param>
        /// <returns>True of succeeded and false on failure.</returns>
        bool UpdateApplicationEmailTemplate(string appId, int templateId, string areaName, string categoryName, string propKey);

        /// <summary>
        /// Gets the application email template.
        /// </summary>
        /// <param name="language">Language</param>
        /// <param name="appId">The app identifier.</param>
        /// <param name="areaName">Name of the area.</param>
        /// <param name="category">The category.</param>
        /// <param name="propKey">The property key.</param>
        /// <returns></returns>
        AppEmailTemplate GetAppEmailTemplate(string language, string appId, string areaName, string category, string propKey);

        /// <summary>
        /// Same lookup as GetAppEmailTemplate without a property key, so every match in the
        /// category comes back.
        /// </summary>
        List<AppEmailTemplate> GetAppEmailTemplates(string language, string appId, string areaName, string category);

        /// <summary>
        /// Replaces the place holders with the actual values from a key/value collection.
        /// </summary>
        /// <param name="message">The email message.</param>
        /// <param name="collection">The place holder with their respective values.</param>
        /// <returns>The email message where all relavent place holders have been replaced.</returns>
        string ReplacePlaceHolders(string message, List<KeyValuePair<string, string>> collection);

        /// <summary>
        /// Adds the template and its content together and returns the stored template.
        /// </summary>
        EmailTemplate AddEmailTemplateWithContent(EmailTemplate emailTemplate, bool useShared = false);

        /// <summary>
        /// Updates an existing email template.
        /// </summary>
        /// <param name="emailTemplate">Email Template data</param>
        /// <param name="useShared">Use shared template or not</param>
        /// <returns></returns>
        EmailTemplate UpdateEmailTemplateWithContent(EmailTemplate emailTemplate, bool useShared = false);

        /// <summary>
        /// Deletes the content of an email template in all languages.
        /// </summary>
        /// <param name="templateId"></param>
        void DeleteAllEmailContent(int templateId, bool useShared = false);

        /// <summary>
        /// get all the templates with default values
        /// based on the type passed
        /// </summary>
        /// <param name="templateType"></param>
        /// <returns></returns>
        List<EmailTemplate> GetEmailTemplatesByType(EmailTemplateType templateType);

        /// <summary>
        /// get all the types 
        /// </summary>
        /// <returns></returns>
        IDictionary<int, string> GetAllEmailTemplateTypes();

        /// <summary>
        /// Gets the email template associated with an email template type.
        /// </summary>
        /// <param name="templateType">The type of template to retrieve.</param>
        /// <returns>The email template.</returns>
        string GetEmailTemplate(int templateType);

        /// <summary>
        /// check can to template can be deleted
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        bool CanDeleteEmailTemplate(int templateId);

        /// <summary>
        /// Delete email template based on ID
        /// </summary>
        /// <param name="templateId"></param>
        void DeleteEmailTemplate(int templateId);

        /// <summary>
        /// Turns a template on or off without deleting it.
        /// </summary>
        void UpdateTemplateEnabled(int templateId, bool enabled);

        /// <summary>
        /// Saves as a new email template.
        /// </summary>
        /// <param name="request">An instance of <see cref="NewTemplateRequest"/> containing the necessary parameters needed to save as new email template.</param>
        int SaveAsEmailTemplate(NewTemplateRequest request);
    }
}
