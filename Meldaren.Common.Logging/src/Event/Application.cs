/*
 * Maps rows of the Applications table, keyed by ID, for PetaPoco queries.
 */
using PetaPoco;

namespace Meldaren.Common.Logging.Event
{
	[TableName("Applications")]
	[PrimaryKey("ID")]
	public class Application
	{
		public int ID { get; set; } 
	}
}
