/*
 * Checks whether a data reader's result set has a column with the given name by filtering its
 * schema table on ColumnName.
 */
using System.Data;

namespace MeldaRen.Core.Data
{
    public static class DataExtensionMethods
    {
        public static bool FieldExists(this IDataReader reader, string fieldName)
        {
            reader.GetSchemaTable().DefaultView.RowFilter = string.Format("ColumnName= '{0}'", fieldName);
            return (reader.GetSchemaTable().DefaultView.Count > 0);
        }
    }
}
