/*
 * Holds one line of a reading, keyed by reading and sequence, with its text and value.
 */
namespace MeldaRen.Core.Data.DataEntities
{
    public sealed class ReadingDetails
    {
        public int ReadingId { get; set; }

        public int SequenceId { get; set; }

        public string PrintLine { get; set; }

        public string Description { get; set; }

        public decimal Value { get; set; }
    }
}
