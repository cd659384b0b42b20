/*
 * Describes an access-control question shown at certain entry points for certain subscription type
 * groups, with a priority, a timeout and an enabled flag.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AccessControlQuestion
    {
        public int QuestionId { get; set; }
        public string QuestionText { get; set; }
        public string SubTypeGroupIds { get; set; }
        public string EntryPointIds { get; set; }
        public int Priority { get; set; }
        public int Timeout { get; set; }
        public List<string> EntryPoints { get; set; }
        public List<string> SubTypeGroups { get; set; }
        public bool Enabled { get; set; }

        public AccessControlQuestion()
        {
            // These defaults hold until a caller sets other values: Priority 1 and Timeout 5000.
            this.Priority = 1;
            this.Timeout = 5000;
        }
    }
}
