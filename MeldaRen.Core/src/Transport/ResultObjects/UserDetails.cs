/*
 * Holds a user's id, name and job title.
 */
namespace MeldaRen.Core.Transport.ResultObjects
{
	public class UserDetails
	{
		public UserDetails()
		{
		}

		/// <summary>
		/// Sets all three properties; the empty constructor leaves them null.
		/// </summary>
		public UserDetails(string id, string name, string jobtitle)
		{
			Id = id;
			Name = name;
			JobTitle = jobtitle;
		}

		public string Id { get; set; }
		public string Name { get; set; }
		public string JobTitle { get; set; }
	}
}
