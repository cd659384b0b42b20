/*
 * Builds email text from stored templates and fills in placeholder values; it also reads and
 * maintains template attachments, links between templates and subscription types, and queued
 * placeholder values. GetPlaceholders is the main path. GetContent loads the template and copies
 * its subject, body and email type name onto the request. GetPlaceholderNames turns that type name
 * into placeholder mappings with values, and ReplacePlaceholders substitutes them into the text.
 * Each templated attachment then goes through the same three steps. Every database method starts
 * with ResetParameters, because all calls share the inherited parameter list. _attachmentPath is
 * only set by GetPlaceholders, which GetTemplateAttachments reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MeldaRen.Core.Buisness;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.HelperClasses;
using MeldaRen.Core.Interfaces;
using MeldaRen.Core.Transport;

namespace MeldaRen.Core.Data
{
    /// <summary>
    /// Data access for email templates, built on the inherited parameter and Execute helpers; an
    /// instance keeps the two fields below between calls.
    /// </summary>
    public class EmailManager : BaseDataObject, IEmailManager
    {
        /// <summary>
        /// Created on the first GetContent call that has a template id or name, then reused for
        /// later lookups on this instance.
        /// </summary>
        private IEmailTemplateManager _templateManager;
        /// <summary>
        /// Prefix for relative attachment file names, set only by GetPlaceholders; it stays null
        /// until then, and concatenating null leaves names unchanged.
        /// </summary>
        private string _attachmentPath;
        public EmailManager(string dbName, string serverName, string userId, string password, bool useTrustedSecurity, string applicationName) : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName)
        {

        }
        public EmailManager(string dbName, string serverName) : base(dbName, serverName)
        {

        }
        /// <summary>
        /// The parameterless constructor targets the System database prefix.
        /// </summary>
        public EmailManager() : base(DatabasePrefix.System)
        {
        }

        public EmailManager(string connectionString) : base(connectionString)
        {
        }

        public EmailManager(DatabasePrefix databasePrefix) : base(databasePrefix)
        {

        }

        public EmailManager(BaseDataObject shareConnectionWithObject) : base(shareConnectionWithObject)
        {

        }

        /// <summary>
        /// Returns the main template's placeholder mappings and, as side effects, fills
        /// request.Subject, Content, EmailTypeName, Language and Attachments. It returns null with
        /// error "Invalid template" when no template content is found. With
        /// doNotReplacePlaceHolders true, Subject and Content keep their raw tokens but the
        /// mappings are still returned.
        /// </summary>
        public List<EmailPlaceholderMapping> GetPlaceholders(EmailPlaceholderRequest request, out string error, bool doNotReplacePlaceHolders = false)
        {
            error = "";
            SharedGlobalConfig config = new SharedGlobalConfig();
            // Must be read before GetTemplateAttachments runs, because that method prefixes
            // relative file names with this path.
            _attachmentPath = config.AttachmentPath();

            // Must run before GetPlaceholderNames: it copies the template's EmailTypeName onto the
            // request when the caller left it empty, and without a type name no mappings are
            // produced.
            EmailTemplate content = GetContent(request);
            if (content == null)
            {
                error = "Invalid template";
                return null;
            }

            List<EmailPlaceholderMapping> mappings = GetPlaceholderNames(request);
            if (!doNotReplacePlaceHolders)
            {
                request.Subject = ReplacePlaceholders(mappings, request.Subject);
                request.Content = ReplacePlaceholders(mappings, request.Content);
            }
            // The default is applied after GetContent, so template lookup used the caller's
            // Language as given; the default only affects the attachment lookup and attachment
            // content requests below.
            if (String.IsNullOrEmpty(request.Language))
            {
                request.Language = "en-gb";
            }
            // The attachment template id and file name filters go to the procedure as null; only
            // the template id and language narrow the lookup.
            EmailAttachmentsRequest attachmentsRequest = new EmailAttachmentsRequest()
            {
                TemplateId = content.TemplateId,
                Language = request.Language,
                AttachmentTemplateId = null
            };
            request.Attachments = GetTemplateAttachments(attachmentsRequest);
            if (request.Attachments != null)
            {
                foreach (var attachment in request.Attachments)
                {
                    // Only attachments that point at a positive template id get rendered content;
                    // plain file attachments keep Content null.
                    if (attachment.AttachmentTemplateId.HasValue)
                    {
                        if (attachment.AttachmentTemplateId.Value > 0)
                        {
                            // Uses the parent's record Id, SiteId and Language, so the
                            // attachment's placeholders resolve against the same record.
                            // EmailTypeName is left empty so GetContent takes it from the
                            // attachment template.
                            EmailPlaceholderRequest attachmentContentRequest = new EmailPlaceholderRequest()
                            {
                                TemplateId = attachment.AttachmentTemplateId.Value,
                                Id = request.Id,
                                SiteId = request.SiteId,
                                Language = request.Language,
                            };
                            var attachmentContent = GetContent(attachmentContentRequest);
                            if (attachmentContent != null)
                            {
                                // Read from the request that GetContent filled, not from the
                                // returned template, so the HTML-first, plain-text-fallback choice
                                // applies here too.
                                attachment.Content = attachmentContentRequest.Content;
                                attachment.AttachmentTypeName = attachmentContentRequest.EmailTypeName;
                                List<EmailPlaceholderMapping> attachmentMappings = GetPlaceholderNames(attachmentContentRequest);
                                attachment.Content = ReplacePlaceholders(attachmentMappings, attachment.Content);
                            }
                        }
                    }
                }
            }

            // Only the main template's mappings are returned; attachment mappings are used just
            // inside the loop.
            return mappings;
        }

        /// <summary>
        /// Looks up a template by TemplateId when it is above zero, otherwise by TemplateName with
        /// language, app, area and category. With neither, it returns null and leaves the request
        /// unchanged. It also returns null when the template has no content entries.
        /// </summary>
        private EmailTemplate GetContent(EmailPlaceholderRequest request)
        {
            EmailTemplate content = null;
            if (!String.IsNullOrEmpty(request.TemplateName) || request.TemplateId > 0)
            {
                _templateManager = _templateManager ?? new EmailTemplateManager();
                if (request.TemplateId > 0)
                {
                    content = _templateManager.GetEmailTemplate(request.TemplateId, request.Language, false);
                }
                else
                {
                    AppEmailTemplate appTemplate = _templateManager.GetAppEmailTemplate(request.Language, request.AppId, request.AreaName, request.Category, request.TemplateName);
                    content = appTemplate.EmailTemplate;
                }
                if (content == null || content.EmailContents == null || content.EmailContents.Count == 0)
                {
                    return null;
                }

                // Only the first content entry is used; any further entries are ignored.
                request.Subject = content.EmailContents.First().Subject;
                request.Content = content.EmailContents.First().HtmlContent;
                // Plain-text fallback: newlines become <br />, and carriage returns and tabs are
                // removed. For example "Hi\r\n\tBob" becomes "Hi<br />Bob".
                if (String.IsNullOrEmpty(request.Content))
                {
                    request.Content = content.EmailContents.First().Content;
                    request.Content = request.Content.Replace("\n", "<br />");
                    request.Content = request.Content.Replace("\r", "");
                    request.Content = request.Content.Replace("\t", "");
                }
                // A type name supplied by the caller takes precedence over the template's.
                if (String.IsNullOrEmpty(request.EmailTypeName))
                    request.EmailTypeName = content.EmailTypeName;
            }
            return content;
        }

        /// <summary>
        /// Returns an empty list when the request has no EmailTypeName or the type has no
        /// placeholder definitions. Definitions come first (token, source column, description,
        /// original name). With an Id, values come from a per-record procedure and are then
        /// overridden by stored values. Without one, mappings carry null values.
        /// </summary>
        public List<EmailPlaceholderMapping> GetPlaceholderNames(EmailPlaceholderRequest request)
        {
            List<EmailPlaceholderMapping> mappings = new List<EmailPlaceholderMapping>();
            if (!String.IsNullOrEmpty(request.EmailTypeName))
            {
                ResetParameters();
                SetInputParameter("@Name", SqlDbType.NVarChar, 50, request.EmailTypeName);
                DataTable placeholderTable = ExecuteDataTable("GCUSP_GetEmailPlaceholders", CommandType.StoredProcedure);
                if (placeholderTable != null && placeholderTable.Rows.Count > 0)
                {
                    List<EmailPlaceholderMappingWithColumn> rawMappings = new List<EmailPlaceholderMappingWithColumn>();
                    foreach (DataRow row in placeholderTable.Rows)
                    {
                        rawMappings.Add(new EmailPlaceholderMappingWithColumn
                        {
                            Placeholder = Convert.ToString(row["Placeholder"]),
                            Column = Convert.ToString(row["Column"]),
                            Description = Convert.ToString(row["Description"]),
                            OriginalPlaceholder = Convert.ToString(row["OriginalPlaceholder"])
                        });
                    }
                    if (request.Id.HasValue)
                    {
                        ResetParameters();
                        SetInputParameter("@Name", SqlDbType.NVarChar, 50, request.EmailTypeName);
                        SetInputParameter("@ID", SqlDbType.Int, request.Id.Value);
                        SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, request.SiteId);
                        placeholderTable = ExecuteDataTable("GCUSP_RunEmailPlaceholderProc", CommandType.StoredProcedure);
                        if (placeholderTable != null && placeholderTable.Rows.Count > 0)
                        {
                            // Adds one mapping per definition for every result row. Two rows and
                            // three definitions give six mappings. Because ReplacePlaceholders
                            // removes a token on its first match, the first row's values win.
                            foreach (DataRow row in placeholderTable.Rows)
                            {
                                foreach (EmailPlaceholderMappingWithColumn rawMapping in rawMappings)
                                {
                                    // Stays null when the definition has no column or the row
                                    // lacks it: the indexer throws and the catch discards it. The
                                    // token then becomes empty text.
                                    object value = null;
                                    try
                                    {
                                        if (!String.IsNullOrEmpty(rawMapping.Column))
                                            value = row[rawMapping.Column];
                                    }
                                    catch (Exception)
                                    {
                                        
                                    }

                                    // Definitions whose original name is "today" (compared
                                    // case-insensitively through ToLower) get today's date as
                                    // day/month/four-digit year, whatever their column holds.
                                    EmailPlaceholderMapping mapping = new EmailPlaceholderMapping
                                    {
                                        Placeholder = rawMapping.Placeholder,
                                        Value = (rawMapping.OriginalPlaceholder.ToLower() == "today") ? DateTime.Today.ToString("dd/MM/yyyy") : value,
                                        Description = rawMapping.Description
                                    };
                                    mappings.Add(mapping);
                                }
                            }
                        }
                        // Stored values override the column values, matched by exact,
                        // case-sensitive token text. Every mapping with that token is updated, and
                        // a later row with the same token overwrites an earlier one.
                        ResetParameters();
                        SetInputParameter("@Name", SqlDbType.NVarChar, 50, request.EmailTypeName);
                        SetInputParameter("@Ident", SqlDbType.Int, request.Id.Value);
                        placeholderTable = ExecuteDataTable("GCUSP_GetEmailPlaceholderValues", CommandType.StoredProcedure);
                        if (placeholderTable != null && placeholderTable.Rows.Count > 0)
                        {
                            foreach (DataRow row in placeholderTable.Rows)
                            {
                                var name = Convert.ToString(row["Placeholder"]);
                                foreach (var mapping in mappings)
                                {
                                    if (mapping.Placeholder == name)
                                        mapping.Value = row["Value"];
                                }
                            }
                        }
                    }
                    else
                    {
                        // No record id, so Value stays null and ReplacePlaceholders would blank
                        // these tokens.
                        rawMappings.ForEach(c => mappings.Add(new EmailPlaceholderMapping { Placeholder = c.Placeholder, Description = c.Description}));
                    }
                }
            }
            return mappings;
        }

        /// <summary>
        /// Writes one event-log entry from the request; the remaining arguments are a fixed 0 and
        /// empty strings.
        /// </summary>
        public void LogEmail(EmailLogRequest request)
        {
            var logger = new EventLog();
            logger.WriteEventLog(request.SiteId, request.EventCode, request.UserId, request.PCID, request.MemberId, 0, request.Subject, string.Empty, String.Empty, String.Empty, String.Empty);

        }

        /// <summary>
        /// Reads QueueId from the first row the queue procedure returns; returns 0 when it returns
        /// no rows.
        /// </summary>
        private int GetQueue(EmailValuesRequest request)
        {
            int queueId = 0;
            ResetParameters();
            SetInputParameter("@Name", SqlDbType.NVarChar, 50, request.EmailTypeName);
            SetInputParameter("@Ident", SqlDbType.Int, request.Id);
            SetInputParameter("@SiteId", SqlDbType.NVarChar, 15, request.SiteId);
            SetInputParameter("@ReturnQueue", SqlDbType.Bit, true);
            DataTable queueTable = ExecuteDataTable("GCUSP_CreateEmailPlaceholderQueue", CommandType.StoredProcedure);
            if (queueTable != null && queueTable.Rows.Count > 0)
            {
                queueId = Convert.ToInt32(queueTable.Rows[0]["QueueId"]);
            }
            return queueId;
        }

        /// <summary>
        /// One EmailTemplateDetails per row; an empty list when nothing comes back.
        /// </summary>
        public List<EmailTemplateDetails> GetAllTemplateDetails()
        {
            List<EmailTemplateDetails> templates = new List<EmailTemplateDetails>();
            ResetParameters();
            DataTable templateTable = ExecuteDataTable("GCUSP_GetAllEmailTemplates", CommandType.StoredProcedure);
            if (templateTable != null && templateTable.Rows.Count > 0)
            {
                foreach (DataRow row in templateTable.Rows)
                {
                    templates.Add(new EmailTemplateDetails
                    {
                        Description = Convert.ToString(row["Description"]),
                        TemplateId = Convert.ToInt32(row["TemplateId"]),
                        TypeName = Convert.ToString(row["TypeName"]),
                        TemplateName = Convert.ToString(row["TemplateName"]),
                        Enabled = Convert.ToBoolean(row["Enabled"]),
                        Attachment = Convert.ToBoolean(row["Attachment"]),
                        IsSystem = Convert.ToBoolean(row["IsSystem"])
                    });
                }
            }
            return templates;
        }

        /// <summary>
        /// Returns every row the procedure gives for the four filters; null filters are passed
        /// as-is. A file name without a backslash is treated as relative and prefixed directly with
        /// _attachmentPath, so that path needs its own trailing separator.
        /// </summary>
        public List<EmailAttachment> GetTemplateAttachments(EmailAttachmentsRequest request)
        {
            List<EmailAttachment> attachments = new List<EmailAttachment>();
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, request.TemplateId);
            SetInputParameter("@Language", SqlDbType.NVarChar, 50, request.Language);
            SetInputParameter("@AttachmentTemplateId", SqlDbType.Int, request.AttachmentTemplateId);
            SetInputParameter("@FileName", SqlDbType.NVarChar, 255, request.FileName);
            DataTable attachmentTable = ExecuteDataTable("GCUSP_GetEmailTemplateAttachments", CommandType.StoredProcedure);
            if (attachmentTable != null && attachmentTable.Rows.Count > 0)
            {
                foreach (DataRow row in attachmentTable.Rows)
                {
                    var fileName = Convert.ToString(row["FileName"]);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        if (!fileName.Contains('\\'))
                        {
                            fileName = _attachmentPath + fileName;
                        }
                    }

                    attachments.Add(new EmailAttachment
                    {
                        Id = Convert.ToInt32(row["ID"]),
                        TemplateId = Convert.ToInt32(row["TemplateId"]),
                        FileName = fileName,
                        AttachmentTemplateName = Convert.ToString(row["TemplateName"]),
                        AttachmentTemplateId = row["AttachmentTemplateId"] == DBNull.Value ? (int?)null : Convert.ToInt32(row["AttachmentTemplateId"]),
                        AttachmentTypeName = Convert.ToString(row["TypeName"]),
                        Description = Convert.ToString(row["Description"]),
                        Enabled = Convert.ToBoolean(row["Enabled"]),
                        Language = Convert.ToString(row["Language"]),
                        IsSystem = Convert.ToBoolean(row["IsSystem"])
                    });
                }
            }
            return attachments;
        }

        public List<EmailTemplateProperty> GetTemplateSubscriptionTypes(int templateId)
        {
            List<EmailTemplateProperty> template = new List<EmailTemplateProperty>();
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);
            DataTable subscriptionTypeTable = ExecuteDataTable("GCUSP_GetEmailTemplateSubscriptionTypes", CommandType.StoredProcedure);
            if (subscriptionTypeTable != null && subscriptionTypeTable.Rows.Count > 0)
            {
                foreach (DataRow row in subscriptionTypeTable.Rows)
                {
                    template.Add(new EmailTemplateProperty()
                    {
                        TemplateId = templateId,
                        SubscriptionTypeId = Convert.ToString(row["ID"])
                    });
                }
            }
            return template;
        }

        /// <summary>
        /// Language falls back to "en-GB" when null. The scalar result is parsed as an int, and 0
        /// is returned when it does not parse.
        /// </summary>
        public int SaveTemplateAttachment(EmailAttachment request)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, request.TemplateId);
            SetInputParameter("@FileName", SqlDbType.NVarChar, 255, request.FileName);
            SetInputParameter("@AttachmentTemplateId", SqlDbType.Int, request.AttachmentTemplateId);
            SetInputParameter("@Language", SqlDbType.NVarChar, 50, request.Language ?? "en-GB");
            var result = ExecuteScalar("GCUSP_InsertEmailTemplateAttachment");
            int i = 0;
            int.TryParse(result.ToString(), out i);
            return i;
        }

        /// <summary>
        /// Both filters are passed to the procedure even when null.
        /// </summary>
        public void DeleteEmailTemplateAttachments(int? attachmentTemplateId, string fileName)
        {
            ResetParameters();
            SetInputParameter("@AttachmentTemplateId", SqlDbType.Int, attachmentTemplateId);
            SetInputParameter("@FileName", SqlDbType.NVarChar, 255, fileName);
            ExecuteNonQuery("GCUSP_DeleteEmailTemplateAttachments");
        }

        public void UpdateSubscriptionTypeWithEmailTemplate(EmailTemplateProperty request)
        {
            ResetParameters();
            SetInputParameter("@templateId", SqlDbType.Int, request.TemplateId);
            SetInputParameter("@SubTypeId", SqlDbType.NVarChar, 15, request.SubscriptionTypeId);
            ExecuteNonQuery("GCUSP_UpdateSubscriptionTypeWithEmailTemplate");
        }

        /// <summary>
        /// Removes every link between the given template and subscription types through the
        /// procedure.
        /// </summary>
        public void RemoveEmailTemplatesfromSubscriptionTypes(int templateId)
        {
            ResetParameters();
            SetInputParameter("@TemplateId", SqlDbType.Int, templateId);
            ExecuteNonQuery("GCUSP_RemoveEmailFromSubscriptionTypes");
        }

        /// <summary>
        /// Deletes all attachment rows of the template with a command built from the integer id,
        /// then closes the connection explicitly, which the other methods here do not do.
        /// </summary>
        public void RemoveTemplatesAssociatedAttachments(int templateId)
        {
            string query = "DELETE [dbo].EmailTemplate_Attachments WHERE TemplateId = " + templateId;
            ExecuteCommand(query);
            CloseConnection();
        }

        /// <summary>
        /// Creates the queue first, then stores one value per dictionary entry under that queue id,
        /// and returns the id. If queue creation returns no row, the values are written with id 0.
        /// An empty dictionary creates only the queue.
        /// </summary>
        public int AddPlaceholderValues(EmailValuesRequest request)
        {
            var queueId = GetQueue(request);
            foreach (var item in request.Values)
            {
                ResetParameters();
                SetInputParameter("@QueueId", SqlDbType.Int, queueId);
                SetInputParameter("@Placeholder", SqlDbType.NVarChar, 50, item.Key);
                // Size -1 passes the text without a length limit; Convert.ToString turns a null
                // value into an empty string.
                SetInputParameter("@Value", SqlDbType.NVarChar, -1, Convert.ToString(item.Value));
                SetInputParameter("@EmailTypeName", SqlDbType.NVarChar, 50, request.EmailTypeName);
                ExecuteDataTable("GCUSP_AddEmailPlaceholderValue", CommandType.StoredProcedure);
            }
            return queueId;
        }

        /// <summary>
        /// Applies replacements one after another in list order, with case-sensitive matching; a
        /// null Value becomes empty text. Each step works on the already replaced text, so a value
        /// that contains another token is replaced by a later mapping. With an empty list, content
        /// is returned unchanged.
        /// </summary>
        public string ReplacePlaceholders(List<EmailPlaceholderMapping> mappings, string content)
        {
            string _content = content;
            foreach (EmailPlaceholderMapping mapping in mappings)
            {
                _content = _content.Replace(mapping.Placeholder, (mapping.Value != null) ? mapping.Value.ToString() : "");
            }
            return _content;
        }

        /// <summary>
        /// One placeholder definition row: Column names the result column that supplies the value,
        /// and OriginalPlaceholder is checked for "today".
        /// </summary>
        private class EmailPlaceholderMappingWithColumn
        {
            public string Placeholder;
            public string Column;
            public string Description;
            public string OriginalPlaceholder;
        }

        /// <summary>
        /// Fills only TemplateId and TemplateName for each template the procedure returns for the
        /// given attachment.
        /// </summary>
        public List<EmailTemplateDetails> GetTemplatesForAttachment(int? attachmentID, string attachmentName)
        {
            ResetParameters();            
            SetInputParameter("@AttachmentID", SqlDbType.NVarChar, attachmentID);
            SetInputParameter("@AttachmentName", SqlDbType.NVarChar, attachmentName);
            DataTable templateTable = ExecuteDataTable("GCUSP_GetTemplatesForAttachment", CommandType.StoredProcedure);
            List<EmailTemplateDetails> templates = new List<EmailTemplateDetails>();
            if (templateTable != null && templateTable.Rows.Count > 0)
            {
                foreach (DataRow row in templateTable.Rows)
                {
                    templates.Add(new EmailTemplateDetails
                    {
                        TemplateId = Convert.ToInt32(row["TemplateId"]),
                        TemplateName = Convert.ToString(row["TemplateName"])
                    });
                }
            }
            return templates;
        }
    }

    /// <summary>
    /// Pairs a token with its value; Value is turned into text by ToString only at replacement
    /// time.
    /// </summary>
    public class EmailPlaceholderMapping
    {
        public string Placeholder;
        public Object Value;
        public string Description;
    }

    /// <summary>
    /// Serves as both input and output: callers set the lookup fields, and GetContent and
    /// GetPlaceholders write Subject, Content, EmailTypeName, Language and Attachments.
    /// </summary>
    public class EmailPlaceholderRequest
    {
        public string EmailTypeName;
        /// <summary>
        /// Record key for value lookups; null returns mappings without values.
        /// </summary>
        public int? Id;
        public string AppId;
        public string SiteId;
        public string TemplateName;
        /// <summary>
        /// A value above zero takes precedence over TemplateName.
        /// </summary>
        public int  TemplateId;
        public string Language;
        public string Subject;
        public string Content;
        public string AreaName;
        public string Category;
        public List<EmailAttachment> Attachments;
    }

    public class EmailLogRequest
    {
        public int EventCode;
        public int MemberId;
        public string SiteId;
        public string UserId;
        public int PCID;
        public string Subject;
    }

    public class EmailValuesRequest
    {
        public string EmailTypeName;
        public int Id;
        public string SiteId;
        /// <summary>
        /// Keyed by placeholder token; each value is stored as text.
        /// </summary>
        public Dictionary<string, Object> Values;
    }


    public class EmailAttachmentsRequest
    {
        public int? TemplateId;
        public string Language;
        public int? AttachmentTemplateId;
        public string FileName;
    }

    /// <summary>
    /// Content and AttachmentTypeName are filled by GetPlaceholders only for attachments that have
    /// a positive AttachmentTemplateId.
    /// </summary>
    public class EmailAttachment
    {
        public int Id;
        public int TemplateId;
        public string FileName;
        public string AttachmentTemplateName;
        public int? AttachmentTemplateId;
        public string Content;
        public string AttachmentTypeName;
        public string Description;
        public bool Enabled;
        public string Language;
        public bool IsSystem;
    }

    /// <summary>
    /// Links one template to one subscription type id, as read by GetTemplateSubscriptionTypes and
    /// written by UpdateSubscriptionTypeWithEmailTemplate.
    /// </summary>
    public class EmailTemplateProperty
    {
        public int TemplateId;
        public string SubscriptionTypeId;
    }

    public class EmailTemplateDetails
    {
        public int TemplateId;
        public string TemplateName;
        public string TypeName;
        public string Description;
        public bool Enabled;
        public bool Attachment;
        public bool IsSystem;
    }
}
