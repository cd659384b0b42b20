/*
 * Holds one needs-analysis note for a prospect: ids, comments, who raised it and who last acted on
 * it by user id and name, and nullable dates that can be absent.
 */
using System;

namespace MeldaRen.Core.Transport
{
    public class ProspectNeedsAnalysis
    {
        public int Id { get; set; }
        public int MemberId { get; set; }

        public string Comments { get; set; }
        public string RaisedByUserId { get; set; }
        public string LastActionUserId { get; set; }

        public DateTime? RaisedDate { get; set; }
        public DateTime? LastActionDate { get; set; }

        public string RaisedByUserName { get; set; }
        public string LastActionUserName { get; set; }
    }
}
