/*
 * Holds an interaction outcome type: string id, two descriptions, its interaction type id, and
 * active and system flags.
 */
namespace MeldaRen.Core.Transport
{
    public class InteractionOutcomeType
    {
        public string ID { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDesc { get; set; }
        public bool Active { get; set; }
        public string InteractionTypeId { get; set; }
        public bool IsSystem { get; set; }
    }
}
