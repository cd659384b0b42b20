/*
 * One reason code, grouped by ReasonCodeTypeId, with a name and description.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class ReasonCode
    {
        public int Id { get; set; }
        public int ReasonCodeTypeId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
