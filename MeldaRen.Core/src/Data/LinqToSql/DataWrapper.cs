using System.Data.Linq;
using MeldaRen.Core.Utilities;

namespace MeldaRen.Core.Data.LinqToSql
{
    /// <summary>
    /// Opens on the "Members" connection string rather than the settings default the parameterless
    /// base constructor reads.
    /// </summary>
    public class DataWrapper : DataClassesDataContext
    {
        /// <summary>
        /// An adapter class providing the Linq2Sql db context via a LinqDataSource or any other control via a BETA_Member linq db connection.
        /// Writes should be determined via the typical business layer
        /// </summary>
        public DataWrapper()
            : base(MeldaRen.Core.Utilities.Connection.GetConnectionString("Members", false))
        {
        }
    }
}
