/*
 * Holds an interaction subtype with a string id, two descriptions, the parent interaction type id
 * and an active flag.
 */
namespace MeldaRen.Core.Transport
{
    public class InteractionSubType
    {
        public string ID { get; set; }
        public string Description { get; set; }
        public string SecondLanguageDesc { get; set; }
        public string InteractionTypeID { get; set; }
        public bool Active { get; set; }
    }
}
