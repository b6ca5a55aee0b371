/*
 * Turns nullable decimals into money text: the caller's placeholder for null, otherwise culture
 * currency or a plain two-decimal number.
 */
namespace MelsaRia.Tools.Extensions; 

public static class DecimalEx
{
    public static string ToMoney(this decimal? d, string valueIfNull, bool includeDollarSign)
    {
        if (d == null) return valueIfNull;

        if (includeDollarSign)
            return string.Format("{0:c}", d);
        // No currency symbol here; 12.5 gives "12.50".
        return string.Format("{0:0.00}", d);
    }
    public static string ToMoney(this decimal? d) { return ToMoney(d, "", false); }
    public static string ToMoney(this decimal? d, string valueIfNull) { return ToMoney(d, valueIfNull, false); }
}
