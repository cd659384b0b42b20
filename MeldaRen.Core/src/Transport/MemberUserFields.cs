/*
 * Holds one user field value for a member; UserFieldId and Val carry Lookup tags, MemberId and
 * DataState do not.
 */
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Transport
{
    public class MemberUserFields
    {
        public int MemberId { get; set; }

        [Lookup("UserFieldId")]
        public int UserFieldId { get; set; }

        [Lookup("Val")]
        public string Val { get; set; }

        public DataState DataState { get; set; }
    }
}
