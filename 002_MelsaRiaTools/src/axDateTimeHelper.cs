/*
 * Converts a DateTime to whole seconds since 1970-01-01, ignoring its Kind; earlier dates
 * overflow.
 */
using System;

namespace MelsaRia.Tools
{
    public static class axDateTimeHelper
    {
        public static uint ConvertToTime_t(DateTime dt)
        {
            DateTime dtStart = new DateTime(1970, 1, 1);

            return Convert.ToUInt32((dt - dtStart).TotalSeconds);
        }
    }
}
