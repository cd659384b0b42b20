/*
 * Adds a lazy Select extension to SqlDataReader: each enumeration step advances the reader and
 * yields one projected row.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace MeldaRen.Core.Data.BaseObjects
{
    public static class BaseDataObjectHelper
    {
        public static IEnumerable<T> Select<T>(this SqlDataReader reader, Func<SqlDataReader, T> projection)
        {
            while (reader.Read())
                yield return projection(reader);
        }
    }
}
