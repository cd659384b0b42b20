/*
 * Reads and writes email templates and their per-language contents through stored procedures and a
 * few inline SQL statements, on the database chosen by the prefix given to the base class (System
 * by default). Each method that runs a command first resets the shared parameter list, then sets
 * its inputs, then executes once. Because of this, calls on one instance share that parameter
 * state. Read methods turn each result row into a template header plus one EmailContent via
 * MapToEmailTemplate and MapEmailContent, grouping rows by TemplateId when several templates come
 * back. AddEmailTemplateWithContent chains the header insert and content inserts inside one
 * transaction, and the application-level lookups pair configuration properties, whose values hold
 * template ids as text, with loaded templates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Constants;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    internal class EmailTemplateDataAccess : BaseDataObject
    {
        /// <summary>
        /// The parameterless form targets the System database prefix; the other constructor lets
        /// the caller pick another prefix.
        /// </summary>
        public EmailTemplateDataAccess() : base(DatabasePrefix.System) { }

        public EmailTemplateDataAccess(DatabasePrefix prefix) : base(prefix) { }

        /// <summary>
        /// Inserts only the template header, without contents, and returns the new id read from the
        /// scalar result. A result that does not parse as an int yields 0, so 0 means no id.
        /// AddEmailTemplateWithContent calls this before adding the contents.
        /// </summary>
        public int InsertNewEmailTemplate(string templateName, string templateTypeName = null, string description = null, bool attachment = false)
        {
            ResetParameters();
            SetInputParameter("@TemplateName", SqlDbType.NVarChar, templateName);
            SetInputParameter("@TypeName", SqlDbType.NVarChar, templateTypeName);
            SetInputParameter("@Description", SqlDbType.NVarChar, description);
            SetInputParameter("@Attachment", SqlDbType.Bit, attachment ? 1 : 0);
            var templateId = ExecuteScalar("GCUSP_InsertEmailTemplate");
            int insertedId = 0;
            // TryParse leaves insertedId at 0 when the scalar text is not a number, for example
            // the empty string that DBNull.ToString gives.
            int.TryParse(templateId.ToString(), out insertedId);
            return insertedId;
        }

        /// <summary>
        /// Inserts a template together with one language's content in a single procedure call; the
        /// id comes from the TemplateId column of a result set rather than from a scalar.
        /// </summary>
        public int InsertNewEmailTemplate(string templateName, string language, string content, string subject, string description, bool attachment = false)
        {
            ResetParameters();
            SetInputParameter("@TemplateName", SqlDbType.NVarChar, templateName);
            SetInputParameter("@Language", SqlDbType.NVarChar, language);
            SetInputParameter("@Content", SqlDbType.NText, content);
            SetInputParameter("@Subject", SqlDbType.NText, subject);
            SetInputParameter("@Description", SqlDbType.NVarChar, description);
            SetInputParameter("@Attachment", SqlDbType.Bit, attachment ? 1 : 0);
            var reader = ExecuteStoredProc("GCUSP_InsertEmailTemplateWithContent");
            int insertedId = 0;
            // If several rows come back the last TemplateId wins; with no rows the method returns
            // 0.
            while (reader.Read())
            {
                insertedId = int.Parse(reader["TemplateId"].ToString());
            }
            reader.Close();
            return insertedId;
        }

        /// <summary>
        /// Creates a new template by copying the one named in TemplateIdToCopy, with new name,
        /// language, subject and description. Returns the TemplateId from the last result row, or 0
        /// when no row is returned.
        /// </summary>
        public int SaveAsNewEmailTemplate(NewTemplateRequest request)
        {
            ResetParameters();
            SetInputParameter("@TemplateIdToCopy", SqlDbType.Int, request.TemplateIdToCopy);
            SetInputParameter("@TemplateName", SqlDbType.NVarChar, request.TemplateName);
            SetInputParameter("@Language", SqlDbType.NVarChar, request.Language);
            SetInputParameter("@Subject", SqlDbType.NText, request.Subject);
            SetInputParameter("@Description", SqlDbType.NVarChar, request.Description);
            var reader = ExecuteStoredProc("GCUSP_SaveAsEmailTemplateWithContent");
            int insertedId = 0;
            while (reader.Read())
            {
                insertedId = int.Parse(reader["TemplateId"].ToString());
            }
            reader.Close();
            return insertedId;
        }

        /// <summary>
        /// Loads one template restricted to one language. Each row repeats the header columns, so
        /// MapToEmailTemplate rewrites the same header every time, while each row adds one
        /// EmailContent.
        /// </summary>
        public EmailTemplate GetEmailTemplate(int templateId, string language)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);
            SetInputParameter("@Language", SqlDbType.NVarChar, language);
            var reader = ExecuteStoredProc("GCUSP_GetEmailTemplates");
            // With no rows the returned template keeps its default values and Status is never set
            // to Found.
            var emailTemplate = new EmailTemplate();
            while (reader.Read())
            {
                MapToEmailTemplate(reader, emailTemplate);
                emailTemplate.EmailContents.Add(MapEmailContent(reader));
            }
            reader.Close();
            return emailTemplate;
        }

        public EmailTemplate GetEmailTemplates(int templateId)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);
            var reader = ExecuteStoredProc("GCUSP_GetEmailTemplates");
            var emailTemplate = new EmailTemplate();
            while (reader.Read())
            {
                MapToEmailTemplate(reader, emailTemplate);
                emailTemplate.EmailContents.Add(MapEmailContent(reader));
            }
            reader.Close();
            return emailTemplate;
        }

        /// <summary>
        /// Loads every template with all its contents, grouped by TemplateId. The first row for an
        /// id adds a new template, and every row, that one included, appends its content to the
        /// stored entry. Example: rows for ids 5, 5, 7 give two templates, id 5 with two contents
        /// and id 7 with one. Header fields come from the first row seen for each id.
        /// </summary>
        public List<EmailTemplate> GetAllTemplates()
        {
            ResetParameters();
            List<EmailTemplate> templates = new List<EmailTemplate>();
            var reader = ExecuteStoredProc("GCUSP_GetEmailTemplates");
            while (reader.Read())
            {
                EmailTemplate template = new EmailTemplate();
                MapToEmailTemplate(reader, template);
                if (templates.Where(w => w.TemplateId == template.TemplateId).Count().Equals(0))
                {
                    templates.Add(template);
                }
                // For a repeated id the freshly mapped template is discarded and only this row's
                // content is kept, appended to the entry already in the list.
                templates.Where(w => w.TemplateId == template.TemplateId).FirstOrDefault().EmailContents.Add(MapEmailContent(reader));
            }
            reader.Close();
            return templates;
        }
        
        public List<EmailTemplate> GetAllTemplates(string language)
        {
            ResetParameters();
            SetInputParameter("@Language", SqlDbType.NVarChar, language);
            List<EmailTemplate> templates = new List<EmailTemplate>();
            var reader = ExecuteStoredProc("GCUSP_GetEmailTemplates");
            while (reader.Read())
            {
                EmailTemplate template = new EmailTemplate();
                MapToEmailTemplate(reader, template);
                if (templates.Where(w => w.TemplateId == template.TemplateId).Count().Equals(0))
                {
                    templates.Add(template);
                }
                templates.Where(w => w.TemplateId == template.TemplateId).FirstOrDefault().EmailContents.Add(MapEmailContent(reader));
            }
            reader.Close();
            return templates;
        }
        
        /// <summary>
        /// Updates subject and content for one language and returns true only when the procedure
        /// result equals ReturnValue.Success. UpdateEmailTemplateContent calls the same procedure
        /// name with a larger parameter set.
        /// </summary>
        public bool UpdateEmailTemplate(int templateId, string language, string content, string subject)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);
            SetInputParameter("@Language", SqlDbType.NVarChar, language);
            SetInputParameter("@Content", SqlDbType.NText, content);
            SetInputParameter("@Subject", SqlDbType.NText, subject);
            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_UpdateEmailTemplate", ref returnValue);
            return result.Equals(ReturnValue.Success);
        }

        public bool UpdateApplicationEmailTemplate(string appId, int templateId, string areaName, string category, string propKey)
        {
            ResetParameters();
            SetInputParameter("@AppId", SqlDbType.NVarChar, appId);
            SetInputParameter("@AreaName", SqlDbType.NVarChar, areaName);
            SetInputParameter("@AppCategory", SqlDbType.NVarChar, category);
            SetInputParameter("@PropertyKey", SqlDbType.NVarChar, propKey);
            // The id is sent as NVarChar text, matching how GetApplicationEmailTemplate reads
            // property values back as strings and parses them.
            SetInputParameter("@TemplateId", SqlDbType.NVarChar, templateId.ToString());
            int returnValue = -1;
            ReturnValue result = ExecuteStoredProc("GCUSP_UpdateApplicationEmailTemplate", ref returnValue);
            return result.Equals(ReturnValue.Success);
        }

        /// <summary>
        /// Resolves one application's template from the group 1 property for area, key, app and
        /// category, whose value holds a template id as text. If the value is present and numeric,
        /// the template is loaded in the requested language; otherwise an empty EmailTemplate is
        /// returned. Example: "12" loads template 12, while "" or "abc" gives an empty template.
        /// </summary>
        public AppEmailTemplate GetApplicationEmailTemplate(string language, string appId, string areaName, string category, string propKey)
        {
            AppConfigurationProperties appConfigProperties = new AppConfigurationProperties();
            AppEmailTemplate appEmailTemplate = new AppEmailTemplate();
            appEmailTemplate.Property = appConfigProperties.GetAppConfigurationProperty(areaName, propKey, 1, appId, category);
            int newValue = 0;
            if(appEmailTemplate.Property != null && appEmailTemplate.Property.PropertyValue != string.Empty && int.TryParse(appEmailTemplate.Property.PropertyValue, out newValue))
                appEmailTemplate.EmailTemplate = GetEmailTemplate(int.Parse(appEmailTemplate.Property.PropertyValue), language);
            else
                appEmailTemplate.EmailTemplate = new EmailTemplate();
            return appEmailTemplate;
        }

        /// <summary>
        /// Resolves every template-id property for an area, app and category. All templates in the
        /// language are loaded once and each property is matched against them in memory, instead of
        /// running one query per property.
        /// </summary>
        public List<AppEmailTemplate> GetApplicationEmailTemplate(string language, string appId, string areaName, string category)
        {
            List<AppEmailTemplate> appEmailTemplates = new List<AppEmailTemplate>();
            AppConfigurationProperties appConfigProperties = new AppConfigurationProperties();
            List<AppConfigurationProperty> appEmailTemplateIdProperties = appConfigProperties.GetAppConfigurationProperties(areaName, appId, category);
            List<EmailTemplate> emailTemplates = GetAllTemplates(language);
            foreach (var emailTemplateIdProperty in appEmailTemplateIdProperties)
            {
                AppEmailTemplate appEmailTemplate = new AppEmailTemplate();
                // The property is rebuilt with SiteId empty and PropertyGroup 1, copying only area
                // id, key and value from the loaded one.
                appEmailTemplate.Property = new AppConfigurationProperty { AreaId = emailTemplateIdProperty.AreaId, PropertyKey = emailTemplateIdProperty.PropertyKey, SiteId = "", PropertyGroup = 1, PropertyValue = emailTemplateIdProperty.PropertyValue };
                int newValue = 0;
                // A numeric value with no matching Found template leaves EmailTemplate null. This
                // differs from a non-numeric or empty value, which gets an empty template.
                if (appEmailTemplate.Property != null && appEmailTemplate.Property.PropertyValue != string.Empty && int.TryParse(appEmailTemplate.Property.PropertyValue, out newValue))
                    appEmailTemplate.EmailTemplate = emailTemplates.Where(w => w.TemplateId == int.Parse(emailTemplateIdProperty.PropertyValue) && w.Status == EmailTemplateStatus.Found)
                                                                   .FirstOrDefault();
                else
                    appEmailTemplate.EmailTemplate = new EmailTemplate();
                appEmailTemplates.Add(appEmailTemplate);
            }
            return appEmailTemplates;
        }

        /// <summary>
        /// Returns id and name pairs for templates of one type, each type mapped to its own
        /// procedure. A type not listed in the switch runs nothing, leaves reader null and yields
        /// an empty list.
        /// </summary>
        public List<EmailTemplate> GetEmailTemplatesByType(EmailTemplateType templateType)
        {
            List<EmailTemplate> templates = new List<EmailTemplate>();
            SqlDataReader reader = null;
            ResetParameters();
            switch (templateType)
            {
                case EmailTemplateType.Memberships:
                    reader = ExecuteStoredProc("GCUSP_GetSystem_EmailTemplatesByMembershipsType");
                    break;
                case EmailTemplateType.CancelMemberships:
                    reader = ExecuteStoredProc("GCUSP_GetSystem_EmailTemplatesByCancelMembershipsType");
                    break;
                case EmailTemplateType.FreezeMemberships:
                    reader = ExecuteStoredProc("GCUSP_GetSystem_EmailTemplatesByFreezeMembershipsType");
                    break;
                case EmailTemplateType.Call:
                    reader = ExecuteStoredProc("GCUSP_GetSystem_EmailTemplatesByCallType");
                    break;
                case EmailTemplateType.Appointment:
                    reader = ExecuteStoredProc("GCUSP_GetSystem_EmailTemplatesByAppointmentType");
                    break;
            }
            if (reader != null)
                while (reader.Read())
                {
                    // Only ID and Description are read; Description is stored in Name and the
                    // other fields keep their defaults.
                    EmailTemplate emailTemplate = new EmailTemplate()
                    {
                        TemplateId = Convert.ToInt32(reader["ID"]),
                        Name = Convert.ToString(reader["Description"])
                    };
                    templates.Add(emailTemplate);
                }
            if (reader != null)
                reader.Close();
            return templates;
        }

        /// <summary>
        /// Inserts one content row for content.TemplateId, which must already be set;
        /// AddEmailTemplateWithContent stamps it from the new header id first.
        /// </summary>
        public void AddEmailTemplateContent(EmailContent content)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, content.TemplateId);
            SetInputParameter("@Language", SqlDbType.NVarChar, content.Language);
            SetInputParameter("@Content", SqlDbType.NText, content.Content);
            SetInputParameter("@Subject", SqlDbType.NVarChar, content.Subject);
            SetInputParameter("@HtmlContent", SqlDbType.NText, content.HtmlContent);
            SetInputParameter("@IsHtml", SqlDbType.Bit, content.IsHtml);
            SetInputParameter("@SortOrder", SqlDbType.SmallInt, content.SortOrder);
            SetInputParameter("@JSON", SqlDbType.NVarChar, -1, content.JSON);
            ExecuteNonQuery("GCUSP_InsertEmailTemplateContents");
        }

        /// <summary>
        /// Inserts a header and all its contents in one transaction: the header insert yields the
        /// id, then each content is stamped with it and inserted. Any exception is logged, the
        /// transaction is rolled back, and nothing is rethrown; the outcome is reported only
        /// through Status.
        /// </summary>
        public EmailTemplate AddEmailTemplateWithContent(EmailTemplate emailTemplate)
        {
            bool isResult = false;
            try
            {
                StartTransaction();
                emailTemplate.TemplateId = InsertNewEmailTemplate(emailTemplate.Name, emailTemplate.EmailTypeName, emailTemplate.Description, emailTemplate.IsAttachment);
                foreach (var content in emailTemplate.EmailContents)
                {
                    // After a rollback, emailTemplate.TemplateId and these content ids may still
                    // hold an id that no longer exists in the database.
                    content.TemplateId = emailTemplate.TemplateId;
                    AddEmailTemplateContent(content);
                }
                CommitSqlTransaction();
                // Set only after the commit, so a failure in any content insert or in the commit
                // marks the template InsertFailure.
                isResult = true;
            }
            catch (Exception ex)
            {
                AppException.LogError("Error in AddEmailTemplateWithContent", ex);
                RollbackSqlTransaction();
            }
            if (isResult)
                emailTemplate.Status = EmailTemplateStatus.InsertSuccessfully;
            else
                emailTemplate.Status = EmailTemplateStatus.InsertFailure;
            return emailTemplate;
        }

        /// <summary>
        /// Removes a single content row by its own Id, whereas DeleteAllEmailContent removes rows
        /// by template id.
        /// </summary>
        public void DeleteEmailTemplateContent(EmailContent emailContent)
        {
            ResetParameters();
            SetInputParameter("@EmailTemplateContentId", SqlDbType.Int, emailContent.Id);
            ExecuteNonQuery("GCUSP_DeleteEmailTemplateContent");
        }

        public void DeleteAllEmailContent(int templateId)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);
            ExecuteNonQuery("GCUSP_DeleteEmailTemplateContents");
        }

        /// <summary>
        /// A template may be deleted only when no configuration property refers to it. The id is
        /// matched as text against PropertyValue, among properties whose key contains "template" or
        /// whose description contains "email". Example: id 12 against a property with value "12"
        /// and key "welcome_template" finds a row, so the result is false.
        /// </summary>
        public bool CanDeleteEmailTemplate(int templateId)
        {
            ResetParameters();
            // The id is sent as NVarChar(10) text so it compares with the string PropertyValue
            // column; the text of any non-negative int fits in 10 characters.
            SetInputParameter("@TemplateId", SqlDbType.NVarChar, 10, templateId.ToString());
            string sqlCommand = "SELECT * FROM [dbo].AppConfigurationProperties WHERE PropertyValue = @TemplateId AND (PropertyKey LIKE '%template%' OR Description LIKE '%email%')";


            using (var reader = ExecuteCommand(sqlCommand))
            {
                //true when there are not any rows - AppConfigurationProperties table
                return !reader.HasRows;
            }
        }

        /// <summary>
        /// Sets the Enabled flag on the details row with an inline UPDATE. The reader returned by
        /// ExecuteCommand is disposed straight away because no rows are read.
        /// </summary>
        public void UpdateTemplateEnabled(int templateId, bool enabled)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);
            SetInputParameter("@Enabled", SqlDbType.Bit, enabled ? 1 : 0);
            string sqlCommand = "UPDATE [dbo].EmailTemplate_Details SET [Enabled]=@Enabled WHERE TemplateId=@TemplateId";

            using (var reader = ExecuteCommand(sqlCommand))
            {
            }
        }

        /// <summary>
        /// Callers can check CanDeleteEmailTemplate first so that a template still referenced by
        /// configuration is not removed.
        /// </summary>
        public void DeleteEmailTemplate(int templateId)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);
            ExecuteNonQuery("GCUSP_DeleteEmailTemplate");
        }

        /// <summary>
        /// Updates one content row identified by its Id and also passes the template description,
        /// sized 50. This uses the same procedure name as UpdateEmailTemplate.
        /// </summary>
        public void UpdateEmailTemplateContent(EmailContent emailContent, string description = null)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, emailContent.TemplateId);
            SetInputParameter("@Language", SqlDbType.NVarChar, emailContent.Language);
            SetInputParameter("@Content", SqlDbType.NText, emailContent.Content);
            SetInputParameter("@Subject", SqlDbType.NVarChar, emailContent.Subject);
            SetInputParameter("@HtmlContent", SqlDbType.NText, emailContent.HtmlContent);
            SetInputParameter("@IsHtml", SqlDbType.Bit, emailContent.IsHtml);
            SetInputParameter("@SortOrder", SqlDbType.SmallInt, emailContent.SortOrder);
            SetInputParameter("@EmailTemplateContentId", SqlDbType.Int, emailContent.Id);
            SetInputParameter("@JSON", SqlDbType.NVarChar, -1, emailContent.JSON);
            SetInputParameter("@Description", SqlDbType.NVarChar, 50, description);
            ExecuteNonQuery("GCUSP_UpdateEmailTemplate");
        }

        /// <summary>
        /// Applies edits from a template: contents flagged IsDeleted are deleted by Id, and the
        /// rest are updated with the template description. Each call runs separately with no
        /// transaction, so a failure part way leaves earlier changes in place. Nothing here inserts
        /// new contents. The same object is returned.
        /// </summary>
        public EmailTemplate UpdateEmailTemplateContent(EmailTemplate emailTemplate)
        {
            foreach (var content in emailTemplate.EmailContents)
            {
                if (content.IsDeleted)
                    DeleteEmailTemplateContent(content);
                else
                    UpdateEmailTemplateContent(content, emailTemplate.Description);
            }
            return emailTemplate;
        }

        /// <summary>
        /// Maps placeholder type ids to names read in name order. A duplicate ID in the rows would
        /// make Dictionary.Add throw.
        /// </summary>
        public IDictionary<int, string> GetAllEmailTemplateTypes()
        {
            ResetParameters();
            var sqlCommand = "select ID, Name from [dbo].EmailPlaceholder_Types order by Name";
            IDictionary<int, string> typesDictionary = new Dictionary<int, string>();
            using (var reader = ExecuteCommand(sqlCommand))
            {
                while (reader.Read())
                {
                    typesDictionary.Add(Convert.ToInt32(reader["ID"]), Convert.ToString(reader["Name"]));
                }
            }

            return typesDictionary;
        }

        /// <summary>
        /// Copies header columns from the current row into an existing template and marks it Found.
        /// Optional columns are checked with FieldExists so rows without them still map. A missing
        /// TypeName gives the literal text "null", a missing Enabled gives true, and a missing or
        /// DBNull IsAttachment gives false.
        /// </summary>
        public void MapToEmailTemplate(SqlDataReader dr, EmailTemplate template)
        {
            template.Name = dr["TemplateName"].ToString();
            template.Description = dr["Description"].ToString();
            // TemplateId must be present and numeric, otherwise int.Parse throws.
            template.TemplateId = int.Parse(dr["TemplateId"].ToString());
            template.EmailTypeName = dr.FieldExists("TypeName") ? Convert.ToString(dr["TypeName"]) : "null";
            template.Status = EmailTemplateStatus.Found;
            template.Enabled = dr.FieldExists("Enabled") ? Convert.ToBoolean(dr["Enabled"]) : true;
            template.IsAttachment = (dr.FieldExists("IsAttachment") && (dr["IsAttachment"] != DBNull.Value)) ? Convert.ToBoolean(dr["IsAttachment"]) : false;
        }

        /// <summary>
        /// Builds one EmailContent from the current row. Required columns are read directly, and
        /// optional ones fall back to false, 0 or an empty string when absent. Convert.ToString
        /// turns a DBNull in a required text column into an empty string.
        /// </summary>
        public EmailContent MapEmailContent(SqlDataReader dr)
        {
            var content = new EmailContent()
            {
                Content = Convert.ToString(dr["EmailContents"]),
                TemplateId = int.Parse(dr["TemplateId"].ToString()),
                Language = Convert.ToString(dr["Language"]),
                Subject = Convert.ToString(dr["EmailSubject"]),
                IsHtml = dr.FieldExists("IsHtml") ? Convert.ToBoolean(dr["IsHtml"]) : false,
                SortOrder = dr.FieldExists("SortOrder") ? Convert.ToInt16(dr["SortOrder"]) : (short)0,
                HtmlContent = dr.FieldExists("EmailHtmlContents") ? Convert.ToString(dr["EmailHtmlContents"]) : string.Empty,
                JSON = dr.FieldExists("JSON") ? Convert.ToString(dr["JSON"]) : string.Empty,
                Id = dr.FieldExists("ID") ? Convert.ToInt32(dr["ID"]) : 0
            };
            return content;
        }

        /// <summary>
        /// Returns the Name of the EmailPlaceholder_Types row with this ID, or null when no row
        /// matches.
        /// </summary>
        public string GetEmailTemplate(int templateType)
        {
            ResetParameters();
            SetInputParameter("@ID", SqlDbType.Int, templateType);
            string sqlCommand = "select Name from [dbo].EmailPlaceholder_Types where ID=@ID";
            using (var reader = ExecuteCommand(sqlCommand))
            {
                if (reader.Read())
                    return Convert.ToString(reader["Name"]);
            }
            return null;
        }

        /// <summary>
        /// Reports whether a details row exists for the id; HasRows answers without reading the row
        /// itself.
        /// </summary>
        public bool VerifyTemplateIdExists(int? templateId)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);

            string sqlCommand = "SELECT 1 FROM [dbo].EmailTemplate_Details WHERE templateId = @TemplateId";

            using (var reader = ExecuteCommand(sqlCommand))
            {
                return reader.HasRows;
            }
        }
    }
}
