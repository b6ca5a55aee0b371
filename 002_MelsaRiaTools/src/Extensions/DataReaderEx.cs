using System;
using System.Data;

namespace MelsaRia.Tools.Extensions
{
    /// <summary>
    /// The OrNull and OrEmpty readers let lookup and cast failures propagate. The plain Get readers
    /// catch every exception and return a fallback.
    /// </summary>
    public static class DataReaderEx
    {
        /// <summary>
        /// Get a boolean indicating if the field exists in the reader's <see cref="IDataReader.GetSchemaTable()"/>.
        /// </summary>
        /// <param name="reader"></param>
        /// <param name="columnName">The column name of the source table to search for in the reader</param>
        /// <returns></returns>
        public static bool HasColumn(IDataReader reader, string columnName)
        {
            if (reader != null)
            {
                var rows = reader.GetSchemaTable()?.Rows; // if null, the reader is closed or no valid object is returned.
                if (rows != null)
                {
                    foreach (DataRow r in rows)
                    {
                        // Exact, case-sensitive match on the schema's ColumnName.
                        if (r["ColumnName"].ToString() == columnName)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public static long? GetLongOrNull(this IDataReader reader, string field)
        {
            long? value = null;

            var ordinal = reader.GetOrdinal(field);

            if (ordinal >= 0 && !reader.IsDBNull(ordinal))
                value = Convert.ToInt64(reader[field]);

            return value;
        }
        /// <summary>
        /// Gets a long, or -1, if the returned value is null, does not exist in the source
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static long GetLong(this IDataReader rdr, string field)
        {
            try
            {
                // Unboxing succeeds only for a boxed long. An Int32 value, DBNull or a missing
                // column all give -1, which cannot be told apart from a stored -1.
                return (long)rdr[field];
            }
            catch
            {
                return -1;
            }
        }


        public static int? GetIntOrNull(this IDataReader reader, string field)
        {
            int? value = null;

            var ordinal = reader.GetOrdinal(field);

            if (ordinal >= 0 && !reader.IsDBNull(ordinal))
                value = Convert.ToInt32(reader[field]);

            return value;
        }

        /// <summary>
        /// Get an integer value from the provided source, using a default value of -1, if the source value does not exist, or is null
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static int GetInt(this IDataReader rdr, string field)
        {
            return GetInt(rdr, field, -1);
        }

        /// <summary>
        /// Get an integer value from the provided source, using the specified default value, if the source value does not exist, or is null
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="field"></param>
        /// <param name="defaultValue"></param>
        /// <returns></returns>
        public static int GetInt(this IDataReader rdr, string field, int defaultValue)
        {
            try
            {
                // DBNull, non-numeric text and overflow all make Convert throw, so each returns
                // defaultValue.
                return Convert.ToInt32(rdr[field]);
            }
            catch
            {
                return defaultValue;
            }
        }
        public static decimal GetDecimal(this IDataReader rdr, string field, decimal defaultValue)
        {
            try
            {
                // Unboxing succeeds only for a decimal; a double or int column returns
                // defaultValue.
                return (decimal)rdr[field];
            }
            catch
            {
                return defaultValue;
            }
        }

        public static decimal? GetDecimalOrNull(IDataReader reader, string field)
        {
            decimal? value = null;

            var ordinal = reader.GetOrdinal(field);

            if(ordinal >= 0 && !reader.IsDBNull(ordinal))
                value = (decimal)reader[ordinal];

            return value;
        }

        public static DateTime? GetDateTimeOrNull(this IDataReader reader, string field)
        {
            DateTime? value = null;

            var ordinal = reader.GetOrdinal(field);

            if(ordinal >=0 && !reader.IsDBNull(ordinal))
                value = reader.GetDateTime(ordinal);

            return value;
        }

        /// <summary>
        /// Gets a DateTime, or the default DateTime if the field is missing, null or not a date
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static DateTime GetDateTime(this IDataReader rdr, string field)
        {
            DateTime value;

            try
            {
                // Callers detect a missing or null value by comparing with DateTime.MinValue.
                value = (DateTime)rdr[field];
            }
            catch
            {
                value = default(DateTime);
            }

            return value;
        }
        /// <summary>
        /// Gets a boolean value based on the provided field from the IDataReader, false if the field is missing or null
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static bool GetBoolean(this IDataReader rdr, string field)
        {
            return GetBoolean(rdr, field, false);
        }
        /// <summary>
        /// Gets a bool using the specified default value, if the field value is null or not set
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="field"></param>
        /// <param name="bDefault">default value to use if not returned/null</param>
        /// <returns></returns>
        public static bool GetBoolean(this IDataReader rdr, string field, bool bDefault)
        {
            try
            {
                // Only a boxed bool unboxes. An integer 0/1 column returns bDefault.
                return (bool)rdr[field];
            }
            catch
            {
                return bDefault;
            }
        }
        /// <summary>
        /// Gets a string, or returns null, if an exception is encountered, or if the field value is not set or null
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static string GetString(this IDataReader rdr, string field)
        {
            string value;

            try
            {
                // Non-string values such as numbers are not converted; they fail the cast and give
                // null.
                value = (string)rdr[field];
            }
            catch
            {
                value = null;
            }

            return value;
        }


        public static string GetStringOrEmpty(this IDataReader reader, string field)
        {
            string value = string.Empty;
            
            var ordinal = reader.GetOrdinal(field);

            if (ordinal >= 0 && !reader.IsDBNull(ordinal))
                value = reader.GetString(ordinal);

            return value;
        }
        /// <summary>
        /// Get a character value from the DataReader, a space character being returned if there is an exception or the column
        /// value is otherwise null/not set
        /// </summary>
        /// <param name="rdr"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static char GetChar(this IDataReader rdr, string field)
        {
            try
            {
                // A string must be exactly one character. "AB", "" and DBNull all fall through to
                // a space.
                return Convert.ToChar(rdr[field]);
            }
            catch
            {
                return ' '; // return a space
            }
        }
    }
}
