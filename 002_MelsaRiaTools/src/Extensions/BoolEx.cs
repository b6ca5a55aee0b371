/*
 * Turns nullable booleans and Boolean3 values into display text or plain bools. A null maps to a
 * caller-chosen string, or to false in IsTrue.
 */
namespace MelsaRia.Tools.Extensions
{
    public static class BoolEx
    {
        public static string ToYesNo(this bool? b, string valueIfNull = "")
        {
            if (!b.HasValue) 
                return valueIfNull;
            
            if(!b.Value)
                return "No";

            return "Yes";
        } 

        public static string ToTrueFalse(this bool? b, string valueIfNull = "")
        {
            if (!b.HasValue)
                return valueIfNull;

            if (!b.Value)
                return "False";

            return "True";
        }
        public static bool IsTrue(this bool? value) => value.HasValue && value.Value;
        
        /// <summary>
        /// Empty gives null, True gives true, and every other Boolean3 value gives false.
        /// </summary>
        public static bool? ConvertFromBoolean3(Types.Boolean3 boolean3) =>
            boolean3 == Types.Boolean3.Empty ? null : boolean3 == Types.Boolean3.True ? true : false;
        
    }
}
