/*
 * Holds a prospect source with descriptions, an active flag and its subsources; the SubSources
 * list is null until assigned.
 */
using System.Collections.Generic;

namespace MeldaRen.Core.Transport
{
    public class ProspectSource
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDescription { get; set; }
        public bool IsActive { get; set; }

        public List<ProspectSubSource> SubSources { get; set; }

    }
}
