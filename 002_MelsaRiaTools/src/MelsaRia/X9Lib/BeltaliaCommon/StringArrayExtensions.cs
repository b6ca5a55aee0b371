namespace MelsaRia.X9Lib.BeltaliaCommon
{
    /// <summary>
    /// Extensions for string. Seems to work best when 'using MelsaRia.X9Lib.BeltaliaCommon' is always included when using it.
    /// </summary>
    internal static class StringArrayExtensions
    {
        /// <summary>
        /// Takes all values and joins them with comma's with no spaces.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static string ToCsvLine(this string[] values)
        {
            // Null and empty input both give an empty string, never null. A single element is
            // returned as is, so { "a" } gives "a" and { "a", "b" } gives "a,b". Values holding
            // commas are not quoted.
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }
            string output = string.Empty;
            for (int i = 0; i < values.Length; i++)
            {
                if (i == 0)
                {
                    output = values[i];
                }
                else if (i <= values.Length - 1)
                {
                    output = string.Format("{0},{1}", output, values[i]);
                }
            }
            return output;
        }
    }
}
