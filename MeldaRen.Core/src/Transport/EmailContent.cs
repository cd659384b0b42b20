/*
 * Holds one language version of an email: its own id and template id, subject, plain and HTML
 * bodies with an IsHtml flag, language, sort order, a deleted flag and a JSON string, with no
 * logic.
 */
namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Represents the email content with template id, content and subject.
    /// </summary>
    public class EmailContent
    {
        public int TemplateId { get; set; }
        public string Content { get; set; }
        public string Language { get; set; }
        public string Subject { get; set; }
        public string HtmlContent { get; set; }
        public string LanguageDescription { get; set; }
        public bool IsHtml { get; set; }
        public short SortOrder { get; set; }
        public bool IsDeleted { get; set; }
        public int Id { get; set; }
        public string JSON { get; set; }
    }
}
