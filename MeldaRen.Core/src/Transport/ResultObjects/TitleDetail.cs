/*
 * Plain title record with an id, description and gender number.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
    public class TitleDetail
    {
        public string Id { get; set; }
        public string Description { get; set; }

        public int Gender { get; set; }

        public TitleDetail()
        {
        }

        /// <summary>
        /// The title argument fills Description; the parameterless constructor leaves every
        /// property unset.
        /// </summary>
        public TitleDetail(string id, string title, int gender)
        {
            Id = id;
            Description = title;
            Gender = gender;
        }
    }
}
