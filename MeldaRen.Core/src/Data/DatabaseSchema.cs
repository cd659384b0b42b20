/*
 * Reads the table and column structure of a database, with any MS_Description extended-property
 * text, and returns it as a DataBaseDescription of tables that hold their columns.
 * GenerateSqlString builds one of two catalog queries, chosen by the dbIsSingleDatabase setting.
 * GetDatabaseSchema runs that query, copies each row into a flat TempTable list, then folds
 * consecutive rows for the same table into one DbTable. UpdateDatabaseSchema is separate: it runs
 * a stored procedure and reports success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using MeldaRen.Core.Data.BaseObjects;
using MeldaRen.Core.Errors;

namespace MeldaRen.Core.Data
{
    public class DatabaseSchema : BaseDataObject, IDatabaseSchema
    {
        /// <summary>
        /// Constructor using the settings from the configuration file
        /// </summary>
        public DatabaseSchema() : base() { }

        /// <summary>
        /// Constructor using parameters
        /// </summary>
        /// <param name="dbName">Database Name</param>
        /// <param name="serverName">Server Name</param>
        /// <param name="userId">DB User Id</param>
        /// <param name="password">Db Password</param>
        /// <param name="useTrustedSecurity">Trusted secureity: yes or no</param>
        /// <param name="applicationName">Name of the application</param>
        public DatabaseSchema(string dbName, 
                              string serverName, 
                              string userId, 
                              string password,
                              bool useTrustedSecurity,
                              string applicationName)
            : base(dbName, serverName, userId, password, useTrustedSecurity, applicationName) { }

        /// <summary>
        /// Update the database schema in the database
        /// </summary>
        /// <returns>success: true, failure: false</returns>
        public bool UpdateDatabaseSchema()
        {
            // Any exception is logged and turned into false, so callers must check the return
            // value.
            try
            {
                this.ResetParameters();
                this.ExecuteNonQuery("GCUSP_UpdateDatabaseSchema");
                return true;
            }
            catch (Exception e)
            {
                AppException.LogError("Unable to execute GCUSP_UpdateDatabaseSchema", e);
                return false;
            }
        }

        public DataBaseDescription GetDatabaseSchema(DatabasePrefix database)
        {
            AppSettingsReader reader = new AppSettingsReader();
            // The setting must exist and convert to bool, because AppSettingsReader.GetValue
            // throws otherwise.
            bool singleDb = (bool) reader.GetValue("dbIsSingleDatabase", typeof (bool));
            var sqlString = GenerateSqlString(database, singleDb);
            var dataReader = ExecuteCommand(sqlString);
            
            DataBaseDescription dbd = new DataBaseDescription();
            dbd.Tables = new List<DbTable>();
            List<TempTable> tempTable = new List<TempTable>();
            while (dataReader.Read())
            {
                TempTable table = new TempTable();
                table.tableName= Convert.ToString(dataReader["table"]);
                table.tableDescription = Convert.ToString(dataReader["table_desc"]);
                table.columnName = Convert.ToString(dataReader["column"]);
                table.columnDescription = Convert.ToString(dataReader["column_desc"]);
                tempTable.Add(table);
            }
            // All rows are buffered before grouping, so the reader can be released first.
            dataReader.Dispose();

            // With no rows, the result has an empty Tables list and no placeholder table.
            if (tempTable.Count == 0)
                return dbd;

            DbTable dbTable = new DbTable();
            // tempTable[0] exists here, since the query returned at least one row.
            dbTable.tableName = tempTable[0].tableName;
            dbTable.tableDescription = tempTable[0].tableDescription;
            dbTable.columns = new List<DbColumn>();
            // count tracks the index of temp in tempTable. It starts at -1 so the first increment
            // gives 0, which makes tempTable[count] the current row.
            int count = -1;
            foreach (TempTable temp in tempTable)
            {
                count++;
                // A new table starts whenever the name differs from the one being built, so
                // grouping depends on the query's ORDER BY keeping a table's rows together. For
                // example, rows (A,c1), (A,c2), (B,c1) give table A with c1 and c2, then table B
                // with c1.
                if (dbTable.tableName == temp.tableName)
                {
                    DbColumn dbColumn = new DbColumn();
                    dbColumn.ColumnName = temp.columnName;
                    dbColumn.ColumnDescription = temp.columnDescription;

                    dbTable.columns.Add(dbColumn);
                }
                else
                {
                    // The finished table is stored before a new one is started from the current
                    // row, which also becomes the new table's first column.
                    dbd.Tables.Add(dbTable);
                    dbTable = new DbTable();
                    dbTable.tableName = tempTable[count].tableName;
                    dbTable.tableDescription = tempTable[count].tableDescription;
                    dbTable.columns = new List<DbColumn>();

                    DbColumn dbColumn = new DbColumn();
                    dbColumn.ColumnName = temp.columnName;
                    dbColumn.ColumnDescription = temp.columnDescription;

                    dbTable.columns.Add(dbColumn);
                }
            }
            // No name change follows the last table, so it is added here after the loop.
            dbd.Tables.Add(dbTable);
            return dbd;
        }
        
        /// <summary>
        /// Both queries list user tables with their columns in column order, each with its table
        /// and column description where one exists. In single-database mode, the query uses the
        /// database named by the databasename setting and returns only tables in the schema named
        /// after the prefix, with bare table names. Otherwise the database is databasename_prefix
        /// (a databasename of Club with prefix System reads Club_System), and table names carry
        /// their owner as owner.table.
        /// </summary>
        private string GenerateSqlString(DatabasePrefix databasePrefix, bool singledB = false)
        {
            string sql = string.Empty;
            AppSettingsReader reader = new AppSettingsReader();
            if (singledB)
            {
                sql = string.Format(@"USE {0}
                    SELECT so.name as [table], tableDesc.value as [table_desc], col.name as [column], colDesc.value as [column_desc]
                    FROM sysobjects so 
                    INNER JOIN sys.schemas s ON s.schema_id = so.uid
                    LEFT OUTER JOIN sys.extended_properties tableDesc on tableDesc.major_id = so.id AND tableDesc.minor_id = 0 AND tableDesc.name = 'MS_Description' 
                    INNER JOIN syscolumns col ON col.id = so.id
                    LEFT OUTER JOIN sys.extended_properties colDesc ON colDesc.major_id = col.id AND colDesc.minor_id = col.colid AND colDesc.name = 'MS_Description'
                    WHERE s.name = '{1}' AND so.type = 'U'
                    ORDER BY so.name, col.colorder"
                    , (string)reader.GetValue("databasename", typeof(string))
                    , databasePrefix.ToString());
            }
            else
            {
                sql = string.Format(@"USE {0}_{1}
                    SELECT u.name + '.' + tab.name AS [table], tabDesc.value AS [table_desc], col.name AS [column], colDesc.value AS [column_desc] 
                    FROM sysobjects tab 
                    INNER JOIN  sysusers u ON u.uid = tab.uid 
                    LEFT OUTER JOIN sys.extended_properties tabDesc ON tabDesc.major_id = tab.id AND tabDesc.minor_id = 0 AND tabDesc.name = 'MS_Description' 
                    INNER JOIN  syscolumns col ON col.id = tab.id
                    LEFT OUTER JOIN sys.extended_properties colDesc ON colDesc.major_id = col.id AND colDesc.minor_id = col.colid AND colDesc.name = 'MS_Description' 
                    WHERE tab.type = 'u'
                    ORDER BY tab.name, col.colorder"
                    , (string)reader.GetValue("databasename", typeof(string))
                    , databasePrefix.ToString());
            }
            return sql;
        }
    }
    /// <summary>
    /// Holds one row of the catalog query, a column paired with its table, before grouping.
    /// </summary>
    class TempTable
    {
        internal string tableName;
        internal string tableDescription;
        internal string columnName;
        internal string columnDescription;
    }
    /// <summary>
    /// The result of GetDatabaseSchema: tables in query order, each with its columns.
    /// </summary>
    public class DataBaseDescription
    {
        public List<DbTable> Tables;
    }
    public class DbTable
    {
        public string tableName;
        public string tableDescription;
        public List<DbColumn> columns;
    }
    public class DbColumn
    {
        public string ColumnName;
        public string ColumnDescription;
    }
}
