/*
 * Holds a subscription type group with descriptions and web comments in two languages, plus
 * optional email ids for new and renewing memberships, where null means no email id is set.
 */
using System.Runtime.Serialization;

namespace MeldaRen.Core.Transport
{
    public class SubsTypeGroup
    {
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string ID { get; set; }
        [DataMember]
        public string SecondLanguageDescription { get; set; }

        [DataMember]
        public string WebComments { get; set; }

        [DataMember]
        public string WebCommentsSecondLanguage { get; set; }
        [DataMember]
        public int? NewMembershipEmailId { get; set; }
        [DataMember]
        public int? RenewMembershipEmailId { get; set; }
    }
}
