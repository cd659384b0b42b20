/*
 * Wraps the list of extended user fields that hold a prospect's inspire and support details.
 */
using System.Collections.Generic;
using MeldaRen.Core.Buisness;

namespace MeldaRen.Core.Transport
{
    public class ProspectInspireAndSupport
    {
        public List<ExtendedUserFieldDetails> InspireAndSupportUserFields { get; set; }
    }
}
