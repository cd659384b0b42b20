/*
 * Links one restriction, with its response and restriction type, to an entry point profile; it
 * carries no DataState.
 */
using MeldaRen.Core.Constants;

namespace MeldaRen.Core.Transport
{
    public class EntryPointProfileRestriction
    {
        public string ProfileId { get; set; }
        public string RestrictionId { get; set; }
        public EntrypointResponse RestrictionInd { get; set; }
        public RestrictionType RestrictionType { get; set; }
    }
}
