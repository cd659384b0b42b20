namespace MeldaRen.Core.Transport
{
    /// <summary>
    /// Asks for a new email template made as a copy of an existing one. UseShared saves it in the
    /// shared database instead of the site's.
    /// </summary>
    public class NewTemplateRequest
    {
        public int TemplateIdToCopy { get; set; }
        public string TemplateName { get; set; }
        public string Language { get; set; }
        public string Subject { get; set; }
        public string Description { get; set; }
        public bool UseShared { get; set; }
    }
}
