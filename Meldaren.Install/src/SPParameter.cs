/*
 * Holds parallel arrays describing stored procedure parameters and adds them to a SqlCommand in
 * index order. Values are assigned only for Input and InputOutput parameters, so output-only
 * entries can leave their value slot unset.
 */
using System;
using System.Data;

using System.Data.SqlClient;

namespace Meldaren.Install
{
    public class SPParameter
    {
		#region members
        public ParameterDirection[] directions;
        public string[] names;
        public int[] sizes;
        public SqlDbType[] types;
        public Object[] values;
		#endregion
		
		#region methods
        public SqlCommand ParseParameters(SqlCommand cmd)
        {
            int i;
            SqlParameter sqlParam = new SqlParameter();
            // The loop is bounded by names, so every other array needs at least names.Length
            // entries.
            for (i = 0; i < names.Length; i++)
            {
                sqlParam = cmd.Parameters.Add(names[i], types[i], sizes[i]);
                sqlParam.Direction = directions[i];
                if (sqlParam.Direction == ParameterDirection.Input  |  sqlParam.Direction == ParameterDirection.InputOutput)
                {
                    sqlParam.Value = values[i];
                }
            }
            return cmd;
        }
		#endregion
    }
}
