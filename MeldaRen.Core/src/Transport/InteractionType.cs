/*
 * Describes an interaction type by id, a description in two languages and an active flag.
 */
namespace MeldaRen.Core.Transport
{
    public class InteractionType
    {
        public string ID { get; set; }
        public string Description { get; set; }

        public string SecondLanguageDesc { get; set; }
        public bool Active { get; set; }
    }
}
