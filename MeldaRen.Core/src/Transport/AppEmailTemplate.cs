/*
 * Pairs a configuration property with an email template, holding both as settable references.
 */
namespace MeldaRen.Core.Transport
{
    public class AppEmailTemplate
    {
        public AppConfigurationProperty Property { get; set; }
        public EmailTemplate EmailTemplate { get; set; }
    }
}
