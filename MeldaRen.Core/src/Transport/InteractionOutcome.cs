/*
 * Holds an interaction outcome: descriptions, outcome type as both a string and an int id,
 * interaction type id, and active and system flags.
 */
namespace MeldaRen.Core.Transport
{
    public class InteractionOutcome
    {
        public string ID { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDesc { get; set; }
        public string InteractionOutcomeType { get; set; }
        public int InteractionOutcomeTypeId { get; set; }
        public string InteractionTypeId { get; set; }
        public bool Active { get; set; }
        public bool IsSystem { get; set; }
    }
}
