using System;
using System.Data;

namespace MelsaRia.Tools.Extensions
{
    public static class DataRecordExtensions
    {
        /// <summary>
        /// Check that a datarecord has a given column
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public static bool HasColumn(this IDataRecord dr, string columnName)
        {
            // Names are compared ignoring case under the invariant culture. A record with no
            // fields, or a null columnName, gives false.
            for (int i = 0; i < dr.FieldCount; i++)
            {
                if (dr.GetName(i).Equals(columnName, StringComparison.InvariantCultureIgnoreCase))

                    return true;
            }

            return false;
        }
    }
}
