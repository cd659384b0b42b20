/*
 * Holds a site's payment-device login: the site, a user ID, and a PIN and supervisor PIN kept as
 * strings.
 */
namespace MeldaRen.Core.Transport
{
    public class VerifoneDevice
    {
        public string SiteId { get; set; }
        public string SiteDescription { get; set; }
        public string UserId { get; set; }
        public string Pin { get; set; }
        public string SupervisorPin { get; set; }
    }
}
