using System;

namespace MelsaRia.Tools.Extensions
{
    public static class TimeSpanEx
    {
        /// <summary>
        /// Minutes and seconds, with hours and then days in front only when they are not zero.
        /// For example, 65 seconds gives "01:05" and 1 hour 2 seconds gives "01:00:02".
        /// </summary>
        public static string DDHHMMSS(this TimeSpan ts)
        {
            var text = ts.ToString(@"mm\:ss");
            if (ts.Days != 0)
                return $"{ts.Days:00}:{ts.Hours:00}:{text}";
            if (ts.Hours != 0)
                return $"{ts.Hours:00}:{text}";
            return text;
        }
    }
}
