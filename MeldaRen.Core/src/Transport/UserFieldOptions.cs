/*
 * Holds one option of a user field: id, description, owning field id and DataState.
 */
namespace MeldaRen.Core.Transport
{
    public class UserFieldOptions
    {
        public string Description { get; set; }

        public int Id { get; set; }

        public int UserFieldId { get; set; }
        public DataState DataState { get; set; }
    }
}
