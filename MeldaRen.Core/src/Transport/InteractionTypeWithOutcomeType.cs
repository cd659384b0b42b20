/*
 * Flattens an interaction type joined to one outcome type and one outcome into a single row,
 * carrying ids and descriptions of all three plus an active flag.
 */
namespace MeldaRen.Core.Transport
{
    public class InteractionTypeWithOutcomeType
    {
        public string Id { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDesc { get; set; }
        public string OutcomeTypeDescription { get; set; }
        public int OutcomeTypeId { get; set; }
        public int OutcomeId { get; set; }
        public string OutcomeDescription { get; set; }
        public string OutcomeDescriptionSecondLanguage { get; set; }
        public bool Active { get; set; }
    }
}
