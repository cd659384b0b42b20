/*
 * Describes a communication channel named in two languages, with an optional consent count, plus a
 * UserTrace record of site, user and PC.
 */
namespace MeldaRen.Core.Transport
{
    public class DefinedCommunicationChannel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string NameSecondLanguage { get; set; }
        public bool isSystem { get; set; }
        public int? ConsentCount { get; set; }

        public DefinedCommunicationChannel()
        {
            isSystem = false;
        }
    }

    public class UserTrace
    {
        public string SiteId { get; set; }
        public string UserId { get; set; }
        public short PCID { get; set; }

        public UserTrace()
        {
            // New traces start with fixed site and user values and PC id zero.
            this.SiteId = "HO";
            this.UserId = "meldaren";
            this.PCID = 0;
        }
    }
}
