/*
 * Holds a culture entry: its string ID, description and second-language description.
 */
namespace MeldaRen.Core.Transport
{
    public class CultureDetails
    {
        public string ID { get; set; }

        public string Description { get; set; }

        public string SecondLanguageDescription { get; set; }

    }
}
