/*
 * Holds one access-control button tied to a question, with its label, on/off flag, and the entry
 * points and products it covers.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport.ResultObjects
{
    public class AccessControlButton
    {
        public int ButtonId { get; set; }
        public int QuestionId { get; set; }
        public string ButtonText { get; set; }
        public bool Enabled { get; set; }
        public List<string> EntryPoints { get; set; }
        public List<string> Products { get; set; }
    }
}
