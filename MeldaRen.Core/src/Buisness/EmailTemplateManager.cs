#pragma warning disable 1591

using System.Collections.Generic;

namespace MeldaRen.Core.Buisness
{
    /// <summary>
    /// Business facade over EmailTemplateDataAccess. Each call builds a new data-access object, and
    /// methods that take useShared switch it to the Shared database prefix.
    /// </summary>
    public class EmailTemplateManager : MeldaRen.Core.Interfaces.IEmailTemplateManager
    {
        #region IEmailTemplateManager Members

        /// <summary>
        /// Create an Email Template
        /// </summary>
        /// <param name="templateName">The name of template</param>
        /// <param name="language">The 3 character language code for language used</param>
        /// <param name="content">EMail template source content</param>
        /// <param name="subject">EMail subject line content</param>
        /// <param name="description">EMail Template description</param>
        /// <param name="useShared">Should the Shared Database be used</param>
        /// <returns>An integer holding the outptut of the function</returns>
        public int CreateEmailTemplate(string templateName, string language, string content, string subject, string description = "", bool useShared = false)
        {
            // The default data access is built first and is replaced only when the Shared database
            // is requested.
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            if (useShared)
            {
                da = new MeldaRen.Core.Data.EmailTemplateDataAccess(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix.Shared);
            }
            // The trailing false is always passed here, so callers cannot set that flag through
            // this method.
            return da.InsertNewEmailTemplate(templateName, language, content, subject, description, false);
        }

        /// <summary>
        /// Save the supplied NewTemplateRequest as a new email template;
        /// </summary>
        /// <param name="request">The NewTemplateRequest object to save</param>
        /// <returns>The result code of the save</returns>
        public int SaveAsEmailTemplate(MeldaRen.Core.Transport.NewTemplateRequest request)
        {
            // The target database comes from request.UseShared instead of a separate parameter.
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            if (request.UseShared)
            {
                da = new MeldaRen.Core.Data.EmailTemplateDataAccess(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix.Shared);
            }
            return da.SaveAsNewEmailTemplate(request);
        }

        /// <summary>
        /// Update an existing email Template
        /// </summary>
        /// <param name="templateId">The ID of the template to update</param>
        /// <param name="language">The 3 character language code for language used</param>
        /// <param name="content">The modified content</param>
        /// <param name="subject">The modified subject</param>
        /// <returns>True if successful</returns>
        public bool UpdateEmailTemplate(int templateId, string language, string content, string subject)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.UpdateEmailTemplate(templateId, language, content, subject);
        }

        /// <summary>
        /// Get all details of an email template
        /// </summary>
        /// <param name="templateId">Template unique ID</param>
        /// <param name="language">ISO3 language code to determine which content is needed. If this is not found then the first content is returned.</param>
        /// <param name="useShared">Should the Shared Database be used</param>
        /// <returns>The requested email template.</returns>
        public MeldaRen.Core.Transport.EmailTemplate GetEmailTemplate(int templateId, string language, bool useShared = false)
        {
            // If the language is not found, the content that comes back depends on the data layer,
            // as the summary notes.
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            if (useShared)
            {
                da = new MeldaRen.Core.Data.EmailTemplateDataAccess(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix.Shared);
            }
            return da.GetEmailTemplate(templateId, language);
        }

        /// <summary>
        /// Get all email templates with all related content
        /// </summary>
        /// <returns>list of email template objects</returns>
        public List<MeldaRen.Core.Transport.EmailTemplate> GetTemplates()
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.GetAllTemplates();
        }

        /// <summary>
        /// Get an email template with all related content
        /// </summary>
        public MeldaRen.Core.Transport.EmailTemplate GetEmailTemplates(int templateId)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.GetEmailTemplates(templateId);
        }

        /// <summary>
        /// Links one template to an application key made of appId, areaName, categoryName and
        /// propKey, always in the default database.
        /// </summary>
        public bool UpdateApplicationEmailTemplate(string appId, int templateId, string areaName, string categoryName, string propKey)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.UpdateApplicationEmailTemplate(appId, templateId, areaName, categoryName, propKey);
        }

        /// <summary>
        /// Get the application email template given the key info
        /// </summary>
        public MeldaRen.Core.Transport.AppEmailTemplate GetAppEmailTemplate(string language, string appId, string areaName, string category, string propKey)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.GetApplicationEmailTemplate(language, appId, areaName, category, propKey);
        }

        /// <summary>
        /// Get a collection of all valid AppEmailTemplates
        /// </summary>
        public List<MeldaRen.Core.Transport.AppEmailTemplate> GetAppEmailTemplates(string language, string appId, string areaName, string category)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.GetApplicationEmailTemplate(language, appId, areaName, category);
        }

        /// <summary>
        /// Add a new email template with its content.
        /// </summary>
        public MeldaRen.Core.Transport.EmailTemplate AddEmailTemplateWithContent(MeldaRen.Core.Transport.EmailTemplate emailTemplate, bool useShared = false)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            if (useShared)
            {
                da = new MeldaRen.Core.Data.EmailTemplateDataAccess(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix.Shared);
            }
            return da.AddEmailTemplateWithContent(emailTemplate);
        }
        /// <summary>
        /// Update email template content.
        /// </summary>
        public MeldaRen.Core.Transport.EmailTemplate UpdateEmailTemplateWithContent(MeldaRen.Core.Transport.EmailTemplate emailTemplate, bool useShared = false)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            if (useShared)
            {
                da = new MeldaRen.Core.Data.EmailTemplateDataAccess(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix.Shared);
            }
            return da.UpdateEmailTemplateContent(emailTemplate);
        }


        /// <summary>
        /// Delete all EmailContents for a template
        /// </summary>
        /// <param name="templateId">The ID of the template whose content is deleted</param>
        /// <param name="useShared">Should the Shared Database be used</param>
        public void DeleteAllEmailContent(int templateId, bool useShared = false)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            if (useShared)
            {
                da = new MeldaRen.Core.Data.EmailTemplateDataAccess(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix.Shared);
            }
            da.DeleteAllEmailContent(templateId);
        }

        /// <summary>
        /// Asks the data layer whether the template can be removed. It has no Shared option, so it
        /// checks only the default database.
        /// </summary>
        public bool CanDeleteEmailTemplate(int templateId)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.CanDeleteEmailTemplate(templateId);
        }

        public void UpdateTemplateEnabled(int templateId, bool enabled)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            da.UpdateTemplateEnabled(templateId, enabled);
        }

        /// <summary>
        /// Deletes the template in the default database. The shown code does not check
        /// CanDeleteEmailTemplate first.
        /// </summary>
        public void DeleteEmailTemplate(int templateId)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            da.DeleteEmailTemplate(templateId);
        }

		/// <summary>
		/// Gets the Emails templates by type
		/// </summary>
		/// <param name="templateType">type of the template</param>
		/// <returns>collection of email template for a given type</returns>
        public List<MeldaRen.Core.Transport.EmailTemplate> GetEmailTemplatesByType(EmailTemplateType templateType)
        {
            // This is the only method here that always uses the Members database prefix.
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess(MeldaRen.Core.Data.BaseObjects.BaseDataObject.DatabasePrefix.Members);
            return da.GetEmailTemplatesByType(templateType);
        }

		/// <summary>
		/// Gets All Email Templates Types
		/// </summary>
		/// <returns>dictionary of all email template types</returns>
        public IDictionary<int, string> GetAllEmailTemplateTypes()
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();            
            return da.GetAllEmailTemplateTypes();
        }

        /// <summary>
        /// This overload takes a template type, not a template ID, and returns a string instead of
        /// an EmailTemplate.
        /// </summary>
        public string GetEmailTemplate(int templateType)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.GetEmailTemplate(templateType);
        }
		
        public bool CheckEmailTemplateTypeExists(int? templateType)
        {
            var da = new MeldaRen.Core.Data.EmailTemplateDataAccess();
            return da.VerifyTemplateIdExists(templateType);
        }

        /// <summary>
        /// Replaces each non-null key in order, so a value inserted earlier can be changed by a
        /// later key. A null or empty message is returned unchanged.
        /// </summary>
        public string ReplacePlaceHolders(string message, List<KeyValuePair<string,string>> collection)
        {
			if (!string.IsNullOrEmpty(message))
			{
				// If the collection is null while the message is non-empty, this loop throws.
				foreach (var item in collection)
				{
					if (item.Key != null)
					{
						// A null or empty value removes the placeholder and never inserts "null".
						string value = !string.IsNullOrEmpty(item.Value) ? item.Value : "";
						message = message.Replace(item.Key, value);
					}
				}
			}
			return message;
        }

        #endregion


    }
}
