/*
 * Extension and static helpers for DateTime and DateTime? that cut dates to day, month or
 * time-of-day boundaries, move times between time zones, count business days, check whether a time
 * falls inside a window of seconds, and turn dates into fixed-pattern strings and numbers. Most
 * helpers are independent one-liners. IsTimeToRun and the IsAround family use IsInRange and
 * IsAround for their window tests, the Calendar* helpers clamp through CalendarDate, and the
 * numeric YYYYMMDD, YYMMDD and HHMMSS helpers format first and then convert through ToLong.
 * "Empty" means null or on or before EarliestDate, and this is how DefaultIfEmpty decides.
 */
using System;
using System.Data.SqlTypes;
using System.Linq;

namespace MelsaRia.Internal.Extensions
{
    public static class DateTimeEx
    {
        /// just the Time of a Date
        ///    (ie the TimeSpan since midnight)
        public static TimeSpan JustTime(this DateTime dt)
        {
            // The new DateTime keeps only the calendar fields, so subtracting it leaves hours,
            // minutes, seconds and sub-millisecond ticks. For example, 14:30:15.250 gives a span
            // of 14:30:15.250.
            var dtMidnight = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
            return (dt - dtMidnight);
        }

        public static long TimeTicks(this DateTime dt)
        {
            return JustTime(dt).Ticks;
        }

        public static DateTime AtMidnight(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0, 0);
        }

        public static bool IsSameDay(this DateTime dt, DateTime dtCompare)
        {
            return (dt.Year == dtCompare.Year
                && dt.Month == dtCompare.Month
                && dt.Day == dtCompare.Day);
        }

        public static DateTime AtStartOfDay(this DateTime dt, TimeZoneInfo timeZone)
        {
            return TimeZoneInfo.ConvertTime(dt, timeZone).Date - timeZone.GetUtcOffset(dt);
        }

        public static DateTime AtEndOfDay(this DateTime dt)
        {
            // Ticks below one millisecond are not carried over, so the result is 23:59:59.999
            // exactly.
            return new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59, 999);
        }

        public static DateTime AtEndOfDay(this DateTime dt, TimeZoneInfo timeZone)
        {
            // The day's end is taken in the target zone. The zone's offset at dt is then
            // subtracted to express that moment as a UTC clock reading.
            return TimeZoneInfo.ConvertTime(dt, timeZone).AtEndOfDay() - timeZone.GetUtcOffset(dt);
        }

        public static DateTime AtStartOfMonth(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1, 0, 0, 0, 0);
        }

        public static DateTime AtEndOfMonth(this DateTime dateTime)
        {
            // The result is midnight at the start of the last day, not the day's end. For example,
            // February 2024 gives Feb 29 00:00.
            return new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));
        }

        public static DateTime EarliestDate()
        {
            // IsEmpty treats this date, and anything before it, as no date.
            return new DateTime(2000, 1, 1);
        }
        public static DateTime YesterdayAtMidnight()
        {
            return DateTime.Now.AddDays(-1).AtMidnight();
        }

        public static DateTime TodayAtMidnight()
        {
            return DateTime.Now.AtMidnight();
        }

        public static DateTime AtThisTime(this DateTime dt)  // used by date being an anchor for a time,   "dt.AtThisTime"  will have been the DateTime of the time
        {   // returns today's date at the time of the given DateTime
            var dtNow = DateTime.Now;
            // The seconds come from dt, and milliseconds are dropped.
            return new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, dt.Hour, dt.Minute, dt.Second);
        }

        public static int StaleMinutes(this DateTime? dt)
        {
            if (!dt.HasValue) return 0;
            // The cast truncates toward zero, so 90.9 minutes gives 90. A value in the future
            // gives a negative count.
            return (int)(DateTime.Now - dt.Value).TotalMinutes;
        }

        public static bool IsInRange(this DateTime? dt, DateTime dtCompare, int seconds)  // within the range of seconds
        {
            if (!dt.HasValue) return false;
            // The window is one-sided, from dtCompare up to dtCompare plus the given seconds.
            // IsAround checks both sides.
            return (dt >= dtCompare  &&  dt <= dtCompare.AddSeconds(seconds));
        }

        public static bool IsInRange(this DateTime dt, DateTime dtCompare, int seconds)  // within the range of seconds
        {
            return IsInRange(dt as DateTime?, dtCompare, seconds);
        }

        public static bool IsAroundNow(this DateTime? dt, int seconds)  // within the range of seconds
        {
            return IsAround(dt, DateTime.Now, seconds);
        }

        public static bool IsAround(this DateTime? dt, DateTime dtCompare, int seconds)  // within the range of seconds
        {
            if (!dt.HasValue)  return false;
            // This is a two-sided window. With seconds 60 and dtCompare 12:00:00, anything from
            // 11:59:00 to 12:01:00 inclusive matches.
            return (dt >= dtCompare.AddSeconds(-1 * seconds) && dt <= dtCompare.AddSeconds(seconds));
        }

        public static bool IsTimeToRun(this DateTime _dtRefreshTime, ref DateTime? _dtLastRefresh, int _nRangeInSeconds)
        {
            var dtNow = DateTime.Now;
            // The scheduled moment is today's date at the refresh time's hour and minute. Its
            // seconds and milliseconds are dropped.
            var dtRefresh = new DateTime(dtNow.Year, dtNow.Month, dtNow.Day, _dtRefreshTime.Hour, _dtRefreshTime.Minute, 0, 0);

            // has it already run for this refresh time?
            if (_dtLastRefresh.HasValue)   { if (_dtLastRefresh.IsInRange(dtRefresh, _nRangeInSeconds))  return false; }

            // Example with a refresh time of 06:30 and a range of 120 s. At 06:31 the window
            // 06:30–06:32 matches, so the method returns true and the caller's last-run value
            // becomes 06:31. A call at 06:31:30 then returns false because that last run is
            // already inside today's window. Tomorrow the stored value falls outside the new
            // window, so the schedule can fire again.
            bool bRet = dtNow.IsInRange(dtRefresh, _nRangeInSeconds);
            if (bRet) _dtLastRefresh = dtNow;
            return bRet;
        }

        public static DateTime Set(this DateTime dt, int YYYYMMDD, int HHMMSS)
        {
            try
            {
                // The date splits by integer division. For 20240315, yyyy=2024, mm=202403−202400=3
                // and dd=20240315−20240000−300=15. The receiving date is not read.
                int yyyy = YYYYMMDD / 10000;
                int mm = (YYYYMMDD / 100) - (yyyy * 100);
                int dd = YYYYMMDD - (yyyy * 10000) - (mm * 100);
                int hh = HHMMSS / 10000;
                int min = (HHMMSS / 100) - (hh * 100);
                int ss = HHMMSS - (hh * 10000) - (min * 100);
                // Out-of-range parts, such as month 13 or hour 25, make the constructor throw. The
                // catch then returns 2000-01-01 00:00.
                return new DateTime(yyyy, mm, dd, hh, min, ss);
            }
            catch
            {
                return new DateTime(2000, 1, 1, 0, 0, 0);
            }
        }
        public static DateTime SetTime(this DateTime dt, int HHMMSS)
        {
            try
            {
                int yyyy = dt.Year;
                int mm = dt.Month;
                int dd = dt.Day;
                int hh = HHMMSS / 10000;
                int min = (HHMMSS / 100) - (hh * 100);
                // For 143005, hh=14, min=1430−1400=30 and ss=143005−140000−3000=5. Invalid parts
                // leave dt unchanged through the catch.
                int ss = HHMMSS - (hh * 10000) - (min * 100);
                return new DateTime(yyyy, mm, dd, hh, min, ss);
            }
            catch
            {
                return dt;
            }
        }

        public static string ToYYYYMMDD_HHMM_TimeTicks(this DateTime dt)   // to concatenate to make (hopefully) unique identifier
        {
            // The tail is the ticks since midnight in 100-nanosecond units. Two values in the same
            // tick give the same text.
            return dt.ToString("yyyyMMdd_HHmm_") + dt.TimeTicks().ToString();
        }
        public static long YYYYMMDD(this DateTime dt)
        {
            return dt.ToYYYYMMDD().ToLong();
        }
        public static long YYYYMMDD(this DateTime? dt)
        {
            // A null date becomes the text "0" before it goes through ToLong.
            return dt.ToYYYYMMDD("0").ToLong();
        }
        public static string ToYYYYMMDD(this DateTime dt)
        {
            return dt.ToString("yyyyMMdd");
        }
        public static string ToYYYYMMDD(this DateTime? dt, string na)
        {
            if (!dt.HasValue) return na;
            return dt.Value.ToString("yyyyMMdd");
        }

        public static string ToYYMMDD(this DateTime dt)
        {
            return dt.ToString("yyMMdd");
        }
        public static long YYMMDD(this DateTime dt)
        {
            return dt.ToYYMMDD().ToLong();
        }
        public static string ToMMDDYYYY(this DateTime? dt, string na)
        {
            if (!dt.HasValue) return na;
            // In .NET custom formats '/' is the current culture's date separator, so the output
            // can vary by culture.
            return dt.Value.ToString("MM/dd/yyyy");
        }

        public static string ToHHMMSS(this DateTime dt)
        {
            return dt.ToString("HHmmss");
        }
        public static long HHMMSS(this DateTime dt)
        {
            return dt.ToHHMMSS().ToLong();
        }

        public static string ToMMDDYY_HHMMSS_ForDisplay(this DateTime? dt, string na = "")
        {
            if (!dt.HasValue) return na;
            return dt.Value.ToString("MM/dd/yy HH:mm:ss");
        }
        public static string ToMMDDYYYY_HHMMSS_ForDisplay(this DateTime? dt, string na = "")
        {
            if (!dt.HasValue) return na;
            return dt.Value.ToString("MM/dd/yyyy HH:mm:ss");
        }
        public static string ToMMDDYY_HHMM_ForDisplay(this DateTime? dt, string na = "")
        {
            if (!dt.HasValue) return na;
            return dt.Value.ToString("MM/dd/yy HH:mm");
        }

        public static string ToyyyyMMdd_HHmmss(this DateTime dt)
        {
            return dt.ToString("yyyyMMdd_HHmmss");
        }
        public static string ToyyyyMMddDashHHmmss(this DateTime dt)
        {
            return dt.ToString("yyyyMMdd-HHmmss");
        }

        public static string ToHHmmss(this DateTime dt)
        {
            return dt.ToString("HHmmss");
        }

        public static string Tommssfff(this DateTime dt)   // minutes, seconds, milliseconds for marking duration
        {
            // Hours are dropped. For example, 01:02:03.456 gives "0203456".
            return dt.ToString("mmssfff");
        }

        /// <summary>
        /// Zero days, or any date before 2015-01-01, is returned unchanged. Each weekend day the
        /// loop steps onto adds one more step, so the result is never a weekend day.
        /// </summary>
        public static DateTime AddBusinessDays(this DateTime dt, int businessDays)
        {
            // For a negative count the loop walks backward, and weekend days are skipped the same
            // way.
            if (businessDays == 0) return dt;
            if (dt < new DateTime(2015, 1, 1)) return dt;
            var ret = dt;
            try
            {
                var nNumberOfDays = Math.Abs(businessDays);
                var increment = (businessDays > 0) ? 1 : -1;
                for (var i = 0; i < nNumberOfDays; i++)
                {
                    // Example, Friday +1. Saturday raises the count to 2, Sunday raises it to 3,
                    // and the third step lands on Monday.
                    ret = ret.AddDays(increment);
                    if (ret.DayOfWeek == DayOfWeek.Saturday || ret.DayOfWeek == DayOfWeek.Sunday)
                    {
                        //  when hitting a weekend, uncount it, don't report it
                        nNumberOfDays++;
                    }
                }
            }
            catch
            {
                // ignore this time
            }
            return ret;
        }

        public static bool IsWeekend(this DateTime dt)   // not sure how this works with international dates which might switch which day is start and end of weekend?
        {
            bool bRet = false;
            try
            { 
                if (dt < new DateTime(2015, 1, 1)) return false;

                bRet = (dt.DayOfWeek == DayOfWeek.Saturday || dt.DayOfWeek == DayOfWeek.Sunday);
            }
            catch
            {
                // ignore this time
            }
            return bRet;
        }

        public static DateTime CalendarDate(int calendarDaysAgo, int maxDays = 7)
        {
            if (calendarDaysAgo < 0) calendarDaysAgo = 0;
            // Values above maxDays fall back to 0, meaning today. They are not capped at maxDays,
            // so 10 with the default of 7 gives today.
            if (calendarDaysAgo > maxDays) calendarDaysAgo = 0;
            return DateTime.Now.AddDays(-1 * calendarDaysAgo);
        }

        public static DateTime CalendarStartDate(int calendarDaysAgo, int maxDays = 7)
        {
            return CalendarDate(calendarDaysAgo, maxDays).AtMidnight();
        }
        public static DateTime CalendarEndDate(int calendarDaysAgo, int maxDays = 7)
        {
            var enddate = CalendarDate(calendarDaysAgo, maxDays).AtMidnight();
            // Next midnight minus one millisecond gives 23:59:59.999 of the chosen day.
            return enddate.AddDays(1).AddMilliseconds(-1);
        }

        public static bool IsEmpty(this DateTime? dt)
        {
            if (!dt.HasValue) return true;
            // Exactly 2000-01-01 00:00 counts as empty. Any later time that day does not.
            return (dt <= EarliestDate());
        }
        public static bool IsEmpty(this DateTime dt)
        {
            // The MinValue case is already covered by the EarliestDate comparison below.
            if (dt == DateTime.MinValue) return true;
            return (dt <= EarliestDate());
        }

        public static string DefaultIfEmpty(this DateTime? dt, string na, string format = "G")
        {
            if (dt.IsEmpty()) return na;
            // The "G" default is the general date and long time pattern of the current culture.
            return dt.Value.ToString(format);
        }

        public static DateTime ConvertToTimeZone(this DateTime? dt, TimeZoneInfo zone)
        {
            // A null receiver throws from .Value, so callers must pass a value.
            return TimeZoneInfo.ConvertTime(dt.Value, zone);
        }

        public static DateTime ConvertToTimeZone(this DateTime dt, TimeZoneInfo zone)
        {
            return TimeZoneInfo.ConvertTime(dt, zone);
        }

        /**
         * Returns the given date/time in the new time zone specified by the TimeZoneInfo instance
         * fromZone is the time zone the date is currently in (relies on TimeZoneInfo instances to provide this data)
         * toZone is the time zone to convert the current time to.
         */
        public static DateTime ConvertToTimeZone(this DateTime dt, TimeZoneInfo fromZone, TimeZoneInfo toZone)
        {
            // Offsets should take into account the daylight savings time of the date world
            // regardless of current daylight savings time of the present time.
            // Time Zones have static state, so we can't make any assumptions.
            return dt.Add(toZone.GetUtcOffset(dt) - fromZone.GetUtcOffset(dt));
        }

        public static DateTime NowInTimeZone(TimeZoneInfo zone)
        {
            return DateTime.Now.ConvertToTimeZone(zone);
        }

        public static bool IsNullOrMinimumDate(this DateTime? datetime)
        {
            if (datetime == null) return true;
            // Unlike IsEmpty, this does not use the EarliestDate threshold. Dates such as
            // 1999-12-31 count as present here.
            if (datetime == DateTime.MinValue) return true;
            return false;
        }

        //SQL doesnt support date time from 1/1/01 to 1 AD

        public static DateTime GetValidSqlDateTime(this DateTime datetime)
        {
            // SqlDateTime covers 1753-01-01 through 9999-12-31 23:59:59.997, so values outside
            // that range are clamped to the nearest limit.
            if (datetime < SqlDateTime.MinValue.Value) return SqlDateTime.MinValue.Value;
            if (datetime > SqlDateTime.MaxValue.Value) return SqlDateTime.MaxValue.Value;
            return datetime;
        }

        public static string ToStringEx(this DateTime dt, string format)   // call dt.ToStringEx   {xx}    to make DateSuffix go in place of     {xx}   but if no {xx} in format, then it won't do any suffix
        {
            var xx = "{xx}";
            // Braces and x are not format specifiers, so "{xx}" passes through ToString literally.
            // For example, "MMMM d{xx}" on March 22 gives "March 22nd".
            var s = dt.ToString(format);
            if (s.Contains(xx)) s = s.Replace(xx, dt.st_nd_rd_th_Suffix());
            return s;
        }
        public static string st_nd_rd_th_Suffix(this DateTime dt)
        {
            int day = dt.Day;

            // Days 11–13 take "th" even though they end in 1–3. Checking them first keeps 12 from
            // becoming "12nd".
            if (day >= 11 && day <= 13) return "th";
            switch (day % 10)
            {
                case 1: return "st";
                case 2: return "nd";
                case 3: return "rd";
                default: return "th";
            }
        }

        public static int MinutesUntilEndOfDay()
        {
            var dtNow = DateTime.Now;
            var dtMidnight = dtNow.Date.AddDays(1);
            TimeSpan ts = dtMidnight.Subtract(dtNow);

            // The cast truncates, so at 23:59:30 this returns 0.
            return (int)ts.TotalMinutes;
        }

        public static int SecondsUntilEndOfDay()
        {
            var dtNow = DateTime.Now;
            var dtMidnight = dtNow.Date.AddDays(1);
            TimeSpan ts = dtMidnight.Subtract(dtNow);

            return (int)ts.TotalSeconds;
        }

    }
}
