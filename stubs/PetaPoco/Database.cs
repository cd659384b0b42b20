// Stand-in for the Database class of the PetaPoco micro-ORM, which no package registry here serves.
// Only the members Meldaren.Common.Logging calls, doing the work over ADO.NET (DbProviderFactories):
// SQL with @name or @0 placeholders filled from the arguments, queries whose columns fill the mapped
// properties (or a dynamic row), Save as insert or update by primary key, and the shared connection.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace PetaPoco
{
	public class Database : IDisposable
	{
		private static readonly Regex rxParams = new Regex(@"(?<!@)@\w+", RegexOptions.Compiled);
		private static readonly Regex rxSelect = new Regex(@"^\s*(SELECT|EXEC|EXECUTE|;)\s", RegexOptions.Compiled | RegexOptions.IgnoreCase);

		private readonly string _connectionString;
		private readonly DbProviderFactory _factory;
		private int _sharedConnectionDepth;

		protected IDbConnection _sharedConnection;

		/// <summary>
		/// Uses the connection string of that name from configuration; its provider defaults to SqlClient.
		/// </summary>
		public Database(string connectionStringName)
		{
			var entry = ConfigurationManager.ConnectionStrings[connectionStringName];
			if (entry == null)
				throw new InvalidOperationException("Can't find a connection string with the name '" + connectionStringName + "'");
			_connectionString = entry.ConnectionString;
			_factory = DbProviderFactories.GetFactory(string.IsNullOrEmpty(entry.ProviderName) ? "System.Data.SqlClient" : entry.ProviderName);
			EnableAutoSelect = true;
		}

		public Database(string connectionString, string providerName)
		{
			_connectionString = connectionString;
			_factory = DbProviderFactories.GetFactory(providerName);
			EnableAutoSelect = true;
		}

		/// <summary>
		/// When set, a query that is not a SELECT or EXEC gets "SELECT * FROM table" of the mapped class put in front.
		/// </summary>
		public bool EnableAutoSelect { get; set; }

		public void OpenSharedConnection()
		{
			if (_sharedConnectionDepth == 0)
			{
				_sharedConnection = _factory.CreateConnection();
				_sharedConnection.ConnectionString = _connectionString;
				_sharedConnection.Open();
			}
			_sharedConnectionDepth++;
		}

		public void CloseSharedConnection()
		{
			if (_sharedConnectionDepth == 0)
				return;
			_sharedConnectionDepth--;
			if (_sharedConnectionDepth == 0)
			{
				_sharedConnection.Dispose();
				_sharedConnection = null;
			}
		}

		public void Dispose()
		{
			CloseSharedConnection();
		}

		/// <summary>
		/// Called with each failure of a database call; returning true rethrows it.
		/// </summary>
		public virtual bool OnException(Exception x)
		{
			System.Diagnostics.Trace.WriteLine(x.ToString());
			return true;
		}

		/// <summary>
		/// Called after each command ran.
		/// </summary>
		public virtual void OnExecutedCommand(IDbCommand cmd)
		{
		}

		/// <summary>
		/// Each @name takes the same-named property of an argument object, each @0, @1... the argument
		/// at that place; they become the command's parameters @0, @1... in order.
		/// </summary>
		public IDbCommand CreateCommand(IDbConnection connection, string sql, params object[] args)
		{
			var values = new List<object>();
			sql = rxParams.Replace(sql, m =>
			{
				string name = m.Value.Substring(1);
				object value;
				int index;
				if (int.TryParse(name, out index))
				{
					if (index < 0 || index >= args.Length)
						throw new ArgumentOutOfRangeException(string.Format("Parameter '@{0}' specified but only {1} parameters supplied (in `{2}`)", index, args.Length, sql));
					value = args[index];
				}
				else
				{
					PropertyInfo pi = null;
					object source = args.FirstOrDefault(a => a != null && (pi = a.GetType().GetProperty(name)) != null);
					if (source == null)
						throw new ArgumentException(string.Format("Parameter '@{0}' specified but none of the passed arguments have a property with this name (in '{1}')", name, sql));
					value = pi.GetValue(source, null);
				}
				values.Add(value);
				return "@" + (values.Count - 1);
			});

			IDbCommand cmd = connection.CreateCommand();
			cmd.CommandText = sql;
			for (int i = 0; i < values.Count; i++)
			{
				var p = cmd.CreateParameter();
				p.ParameterName = "@" + i;
				p.Value = values[i] ?? DBNull.Value;
				cmd.Parameters.Add(p);
			}
			return cmd;
		}

		/// <summary>
		/// Runs the query and returns all its rows: each column fills the property mapped to it (by name,
		/// in any case), or for dynamic each row is an object with one member per column.
		/// </summary>
		public IEnumerable<T> Query<T>(string sql, params object[] args)
		{
			var result = new List<T>();
			if (EnableAutoSelect && typeof(T) != typeof(object) && !rxSelect.IsMatch(sql))
				sql = "SELECT * FROM " + PocoData.For(typeof(T)).TableName + " " + sql;
			OpenSharedConnection();
			try
			{
				using (var cmd = CreateCommand(_sharedConnection, sql, args))
				{
					using (var reader = cmd.ExecuteReader())
					{
						while (reader.Read())
							result.Add((T)ReadRow(typeof(T), reader));
					}
					OnExecutedCommand(cmd);
				}
			}
			catch (Exception x)
			{
				if (OnException(x))
					throw;
			}
			finally
			{
				CloseSharedConnection();
			}
			return result;
		}

		public T FirstOrDefault<T>(string sql, params object[] args)
		{
			return Query<T>(sql, args).FirstOrDefault();
		}

		/// <summary>
		/// Inserts the object when its primary key holds its type's default value (the key is left to the
		/// database), else updates the row with that key. Result and ignored columns are not written; a
		/// concurrency column must still hold the value read, or the update fails.
		/// </summary>
		public void Save(object poco)
		{
			var pd = PocoData.For(poco.GetType());
			if (pd.PrimaryKey == null)
				throw new InvalidOperationException("No primary key is mapped for " + poco.GetType().Name);
			object key = pd.PrimaryKey.GetValue(poco, null);
			Type keyType = pd.PrimaryKey.PropertyType;
			bool isNew = key == null || key.Equals(keyType.IsValueType ? Activator.CreateInstance(keyType) : null);

			var columns = pd.Columns.Where(c => c.Value != pd.PrimaryKey && c.Value != pd.ConcurrencyColumn).ToList();
			var args = columns.Select(c => c.Value.GetValue(poco, null)).ToList();
			string sql;
			if (isNew)
			{
				sql = string.Format("INSERT INTO {0} ({1}) VALUES ({2})", pd.TableName,
					string.Join(", ", columns.Select(c => "[" + c.Key + "]")),
					string.Join(", ", columns.Select((c, i) => "@" + i)));
			}
			else
			{
				sql = string.Format("UPDATE {0} SET {1} WHERE [{2}] = @{3}", pd.TableName,
					string.Join(", ", columns.Select((c, i) => "[" + c.Key + "] = @" + i)), pd.PrimaryKeyName, args.Count);
				args.Add(key);
				if (pd.ConcurrencyColumn != null)
				{
					sql += string.Format(" AND [{0}] = @{1}", pd.ConcurrencyColumnName, args.Count);
					args.Add(pd.ConcurrencyColumn.GetValue(poco, null));
				}
			}

			OpenSharedConnection();
			try
			{
				using (var cmd = CreateCommand(_sharedConnection, sql, args.ToArray()))
				{
					int rows = cmd.ExecuteNonQuery();
					OnExecutedCommand(cmd);
					if (!isNew && rows == 0)
						throw new DBConcurrencyException("No row of " + pd.TableName + " was updated: it is gone or was changed since it was read");
				}
			}
			catch (Exception x)
			{
				if (OnException(x))
					throw;
			}
			finally
			{
				CloseSharedConnection();
			}
		}

		private static object ReadRow(Type type, IDataReader reader)
		{
			if (type == typeof(object))
			{
				IDictionary<string, object> row = new ExpandoObject();
				for (int i = 0; i < reader.FieldCount; i++)
					row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
				return row;
			}

			var pd = PocoData.For(type);
			object poco = Activator.CreateInstance(type);
			for (int i = 0; i < reader.FieldCount; i++)
			{
				PropertyInfo pi;
				if (reader.IsDBNull(i) || !pd.ReadColumns.TryGetValue(reader.GetName(i), out pi))
					continue;
				pi.SetValue(poco, ConvertValue(reader.GetValue(i), pi.PropertyType), null);
			}
			return poco;
		}

		private static object ConvertValue(object value, Type type)
		{
			Type target = Nullable.GetUnderlyingType(type) ?? type;
			if (target.IsInstanceOfType(value))
				return value;
			if (target.IsEnum)
				return Enum.ToObject(target, value);
			if (target == typeof(Guid))
				return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
			return Convert.ChangeType(value, target);
		}

		/// <summary>
		/// How one class maps to its table, read once from its attributes.
		/// </summary>
		private class PocoData
		{
			private static readonly Dictionary<Type, PocoData> cache = new Dictionary<Type, PocoData>();

			public string TableName;
			public string PrimaryKeyName;
			public PropertyInfo PrimaryKey;
			public string ConcurrencyColumnName;
			public PropertyInfo ConcurrencyColumn;
			// Written columns (no result or ignored ones), in declaration order.
			public List<KeyValuePair<string, PropertyInfo>> Columns = new List<KeyValuePair<string, PropertyInfo>>();
			// Columns a query fills, found by name in any case.
			public Dictionary<string, PropertyInfo> ReadColumns = new Dictionary<string, PropertyInfo>(StringComparer.OrdinalIgnoreCase);

			public static PocoData For(Type type)
			{
				lock (cache)
				{
					PocoData pd;
					if (!cache.TryGetValue(type, out pd))
					{
						pd = new PocoData(type);
						cache[type] = pd;
					}
					return pd;
				}
			}

			private PocoData(Type type)
			{
				var table = type.GetCustomAttribute<TableNameAttribute>(true);
				TableName = "[" + (table != null ? table.Value : type.Name) + "]";
				var key = type.GetCustomAttribute<PrimaryKeyAttribute>(true);
				PrimaryKeyName = key != null ? key.Value : "ID";

				foreach (var pi in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
				{
					if (!pi.CanWrite || pi.GetIndexParameters().Length > 0 || pi.IsDefined(typeof(IgnoreAttribute), true))
						continue;
					var column = pi.GetCustomAttribute<ColumnAttribute>(true);
					string name = column != null ? column.Name : pi.Name;
					ReadColumns[name] = pi;
					if (string.Equals(name, PrimaryKeyName, StringComparison.OrdinalIgnoreCase))
						PrimaryKey = pi;
					if (pi.IsDefined(typeof(ConcurrencyColumnAttribute), true))
					{
						ConcurrencyColumn = pi;
						ConcurrencyColumnName = name;
					}
					if (!pi.IsDefined(typeof(ResultColumnAttribute), true))
						Columns.Add(new KeyValuePair<string, PropertyInfo>(name, pi));
				}
			}
		}
	}
}
