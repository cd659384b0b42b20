/*
 * Links one restriction, with its response and type, to a single entry point, with a DataState;
 * EntryPointProfileRestriction is the per-profile counterpart.
 */
using System.Xml.Serialization;

using MeldaRen.Core.Constants;
using MeldaRen.Core.Data;


namespace MeldaRen.Core.Transport
{
    public class EntryPointRestrictions
    {
        public string EntryPointId { get; set; }
        public string RestrictionId { get; set; }
        public EntrypointResponse RestrictionInd { get; set; }
        public RestrictionType RestrictionType { get; set; }
        public DataState DataState { get; set; }
    }
}
