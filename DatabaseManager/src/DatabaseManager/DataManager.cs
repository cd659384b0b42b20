/*
 * Holds two process-wide DBHelper instances, one for the members database and one for the system
 * database, created lazily from connection strings that InitConnection must set first. Disconnect
 * disposes both and clears them so the next property access builds fresh helpers. The other
 * members are static utilities: distinct and filtered copies of DataTables, a column check on a
 * SqlDataReader, and null-or-empty tests.
 */
using System;
using System.Linq;

using System.Data;
using System.Data.SqlClient;

using SqlManager;

namespace DatabaseManager
{
    public class DataManager
    {
        private static DBHelper _memberHelper;

        private static DBHelper _systemHelper;

        private static string _membersConnectionString;

        private static string _systemConnectionString;

        public static DBHelper MemberHelper
        {
            get
            {
                // Before InitConnection the stored string is null, so each new helper also counts
                // as empty and a fresh DBHelper is built on every access. A non-empty helper is
                // kept, so strings from a later InitConnection apply only after Disconnect.
                if (IsDBHelperNullOrEmpty(_memberHelper))
                {
                    _memberHelper = new DBHelper(_membersConnectionString);
                }

                return _memberHelper;
            }
        }

        public static DBHelper SystemHelper
        {
            get
            {
                if (IsDBHelperNullOrEmpty(_systemHelper))
                {
                    _systemHelper = new DBHelper(_systemConnectionString);
                }

                return _systemHelper;
            }
        }

        #region Connection Methods

        public static bool InitConnection(
            string dataSource
            , string databasePrefix
            , string userID
            , string password
            , int connectTimeout)
        {
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();

            connectionStringBuilder.PersistSecurityInfo = false;
            connectionStringBuilder.DataSource = dataSource;
            connectionStringBuilder.ConnectTimeout = connectTimeout;
            connectionStringBuilder.UserID = userID;
            connectionStringBuilder.Password = password;
            connectionStringBuilder.Enlist = true;

            // Both strings share server, credentials and timeout and differ only in catalog: a
            // prefix of "App" gives "App_Members" and "App_System".
            connectionStringBuilder.InitialCatalog = string.Format("{0}_Members", databasePrefix);
            _membersConnectionString = connectionStringBuilder.ConnectionString;

            connectionStringBuilder.InitialCatalog = string.Format("{0}_System", databasePrefix);
            _systemConnectionString = connectionStringBuilder.ConnectionString;

            // Always true; nothing here connects, so bad settings surface only when a helper first
            // runs a command.
            return true;
        }

        public static void Disconnect()
        {
            if (_memberHelper != null)
            {
                _memberHelper.Dispose();
                // Nulling the field makes the next MemberHelper access build a new helper rather
                // than return the disposed one.
                _memberHelper = null;
            }

            if (_systemHelper != null)
            {
                _systemHelper.Dispose();
                _systemHelper = null;
            }
        }
        
        #endregion Connection Methods

        #region Dataset/DataTable Manipulation

        private static bool ColumnEqual(object A, object B)
        {   // Compares two values to see if they are equal. 
            // Also compares DBNULL.Value.
            // Note, If A and B are both DBNULL.Value then 
            // they will be considered equal. 
            if (A == DBNull.Value && B == DBNull.Value)
                return true;
            if (A == DBNull.Value || B == DBNull.Value)
                return false;
            // Boxed values compare by type and value, so a boxed int 5 and a boxed long 5 are not
            // equal.
            return (A.Equals(B));
        }

        /// <summary>
        /// Distinct only on the first field: rows are sorted by it and a row is copied whenever
        /// that value differs from the previous one, so other fields come from whichever row sorts
        /// first in each group. With fields Name, Id and rows (B,2),(A,1),(A,3) the result has one
        /// A row and the B row.
        /// </summary>
        public static DataTable SelectDistinct(
            string TableName
            , DataTable SourceTable
            , params string[] FieldNames)
        {
            string fieldName = FieldNames[0];

            DataTable table = new DataTable(TableName);

            // Build datatable from fields to select
            int ix;
            if (FieldNames.Length >= 1)
            {
                for (ix = 0; ix < FieldNames.Length; ix++)
                    table.Columns.Add(FieldNames[ix], SourceTable.Columns[FieldNames[ix]].DataType);
            }
            else
            {
                return table;
            }

            object lastValue = null;
            foreach (DataRow dr in SourceTable.Select("", fieldName))
            {
                // lastValue is null only before the first row, so the first sorted row is always
                // copied.
                if ((lastValue == null) || !(ColumnEqual(lastValue, dr[fieldName])))
                {
                    lastValue = dr[fieldName];
                    object[] objectArray = new object[FieldNames.Length];
                    for (int i = 0; i < FieldNames.Length; i++)
                        objectArray[i] = dr[FieldNames[i]];

                    table.Rows.Add(objectArray);
                }
            }
            return table;
        }  

        public static DataTable GetSelectTable(
            string TableName
            , DataTable SourceTable
            , string condition)
        {
            // Clone copies the columns and constraints without rows; each matching row's values
            // are then added as a new row, and no match yields an empty table with the source
            // schema.
            DataTable table = SourceTable.Clone();
            DataRow[] rws = SourceTable.Select(condition);

            for (int ix = 0; ix < rws.Length; ix++)
                table.Rows.Add(rws[ix].ItemArray);

            return table;
        } 

        #endregion Dataset/DataTable Manipulation

        #region SQLReader Methods

        public static bool ColumnExists(
            SqlDataReader reader
            , string columnName)
        {
            // Filters the reader's schema table on its ColumnName field; doubling single quotes
            // keeps a name such as owner's from ending the filter literal, and a null name becomes
            // "".
            reader.GetSchemaTable().DefaultView.RowFilter = "ColumnName= '" + (columnName ?? string.Empty).Replace("'", "''") + "'";
            return (reader.GetSchemaTable().DefaultView.Count > 0);
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Also true for a table that has columns but no rows.
        /// </summary>
        public static bool IsDataTableNullorEmpty(DataTable table)
        {
            if (table == null)
            {
                return true;
            }

            if (table.Rows.Count <= 0)
            {
                return true;
            }

            if (table.Columns.Count <= 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same test as DBHelper.IsNullOrEmpty, static so the properties can apply it to a field
        /// that may be null.
        /// </summary>
        public static bool IsDBHelperNullOrEmpty(DBHelper helper)
        {
            if (helper == null)
            {
                return true;
            }

            if (helper.IsEmptyConnectionString)
            {
                return true;
            }

            return false;
        } 

        #endregion
    }
}
