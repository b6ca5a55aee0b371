/*
 * Reads typed values from DataRow and IDataReader cells by index or name, returning the supplied
 * default when the cell is null or DBNull.
 */
using System;
using System.Data;

namespace MelsaRia.Tools.Extensions;

internal static class DataRowExtensions
{
    public static T Get<T>(this DataRow dr, int index, T defaultValue = default)
        => Get<T>(dr[index], defaultValue);

    public static T Get<T>(this DataRow dr, string fieldName, T defaultValue = default)
        => Get<T>(dr[fieldName], defaultValue);

    private static T Get<T>(this object obj, T defaultValue)
    {
        if (obj.IsNull())
        {
            return defaultValue;
        }

        // This is an unboxing cast, so T must match the stored type exactly; an int cell read as
        // long throws InvalidCastException.
        return (T)obj;
    }

    public static bool IsNull<T>(this T obj) where T : class
        => obj is null or DBNull;

    public static T Get<T>(this IDataReader dr, int index, T defaultValue = default)
        => Get<T>(dr[index], defaultValue);

    public static T Get<T>(this IDataReader dr, string fieldName, T defaultValue = default)
        => Get<T>(dr[fieldName], defaultValue);
}
