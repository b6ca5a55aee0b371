/*
 * Gathers stateless string helpers, used as extension methods, for slicing and truncation,
 * character filtering and replacement, lenient parsing into numbers, booleans and dates, format
 * checks through small regular expressions, CSV field escaping, path and extension handling,
 * mapping of the letters A to D in routing-number text, and date-token substitution. The methods
 * share no mutable state; the only static data are the token constants and the read-only
 * image-extension set. Several helpers build on one another: TrimVersion uses CountChar and
 * TrimEnd, TrimEnd uses Right and Left, IsNaturalNumber uses IsWholeNumber and
 * IsEmptyBlankOrZeros, the extension checks feed IsImageExtensionMatch, and FolderOverride calls
 * the string-pair ReplaceStartingAt overload.
 */
using System;
using System.Globalization;
using System.Text;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace MelsaRia.Internal.Extensions
{
    /// <summary>
    /// Provides extension methods for string objects, enhancing functionality for string
    /// manipulation, formatting, and other common operations.
    /// </summary>
    public static class StringEx
    {
        #region Constants

        /// <summary>
        /// Predefined constants used within string manipulation and formatting operations.
        /// </summary>
        public const string MonthToken = "%MM";
        /// <summary>
        /// Each token begins with '%' and is substituted by ReplaceDateTimeTokens; FormatWithDate
        /// works from bare letter patterns instead and does not use these constants.
        /// </summary>
        public const string DayToken = "%DD";
        public const string YearToken2 = "%YY";
        public const string YearToken4 = "%YYYY";
        public const string HourToken = "%HH";
        public const string MinuteToken = "%MI";
        public const string SecondToken = "%SS";
        #endregion

        /// <summary>
        /// Matches exactly "1" or any casing of "TRUE" (upper-cased with the current culture); any
        /// other text, including " true" with surrounding spaces, gives false.
        /// </summary>
        public static bool IsTrue(this string s)
        {
            return s == "1" || s.ToUpper() == "TRUE";
        }

        /// <summary>
        /// A count past the end never throws: a shorter string comes back whole, so "abc" with 5
        /// gives "abc".
        /// </summary>
        public static string Left(this string s, int count)
        {
            if (s == null) { return null; }
            if (s.Length <= count) { return s; }
            return s.Substring(0, count);
        }

        /// <summary>
        /// Copies characters until the count-th space is reached, so the result holds the first
        /// count words without the space that ends them; "a b c" with 2 gives "a b". Each space
        /// counts as a boundary, so "a  b" with 2 gives "a ", and a count of 0 or less gives an
        /// empty string.
        /// </summary>
        public static string LeftWords(this string s, int count)
        {
            if (s == null) { return null; }
            StringBuilder sb = new StringBuilder();

            int words = 0;
            foreach (var c in s)
            {
                if (c == ' ') { words++; }
                if (words >= count) { break; }
                sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Takes the last count characters. Unlike Left there is no length check, so count must not
        /// exceed the length or Substring throws ArgumentOutOfRangeException.
        /// </summary>
        public static string Right(this string s, int count)
        {
            if (s == null) { return null; }
            return s.Substring(s.Length - count, count);
        }

        /// <summary>
        /// The index is zero-based as in Substring, and index plus count must stay within the
        /// string.
        /// </summary>
        public static string Mid(this string s, int index, int count)
        {
            if (s == null) { return null; }
            return s.Substring(index, count);
        }

        /// <summary>
        /// Keeps only the ASCII characters '0' to '9', so "(555) 12-34" gives "5551234". Digits
        /// from other scripts are dropped, unlike RemoveNonNumeric further down, which uses
        /// char.IsDigit.
        /// </summary>
        public static string RemoveNonNumerics(this string s)
        {
            if (s == null) { return null; }
            StringBuilder sb = new StringBuilder();
            foreach (var c in s)
            {
                if ((c >= '0') && (c <= '9'))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// A result with no digits, which covers empty input, becomes null when emptyStringIsNull
        /// is set; null input is already null from the first overload.
        /// </summary>
        public static string RemoveNonNumerics(this string s, bool emptyStringIsNull)
        {
            var digits = s.RemoveNonNumerics();
            if (emptyStringIsNull && string.IsNullOrWhiteSpace(digits))
            {
                return null;
            }
            return digits;
        }

        /// <summary>
        /// Masks each ASCII digit with cReplace and keeps the length and every other character, so
        /// "A12-3" with '*' gives "A**-*".
        /// </summary>
        public static string ReplaceNumerics(this string s, char cReplace)
        {
            if (s == null) { return null; }
            StringBuilder sb = new StringBuilder();
            foreach (var c in s)
            {
                if ((c >= '0') && (c <= '9'))
                {
                    sb.Append(cReplace);
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Overwrites rather than inserts. The first pos characters are kept, padded with filler
        /// where s is shorter, then replaceText follows, then whatever of s lies past pos plus
        /// replaceText.Length. "abcdef" at 2 with "XY" gives "abXYef"; "ab" at 4 with "Z" gives "ab
        /// Z". An empty replaceText returns null rather than s.
        /// </summary>
        public static string ReplaceStartingAt(this string s, int pos, string replaceText, char filler = ' ')
        {
            if ((s == null) || string.IsNullOrEmpty(replaceText)) { return null;  }

            StringBuilder sb = new StringBuilder();

            int sLen = s.Length;
            int numUsed = 0;
            for (int i = 0; i < pos; i++)
            {
                numUsed++;
                if (i < sLen) { sb.Append(s[i]); }
                else
                {
                    sb.Append(filler);
                }
            }

            sb.Append(replaceText);

            numUsed += replaceText.Length;

            // numUsed counts every position already written, including filler, so the characters
            // of s covered by replaceText are skipped.
            for (int i = numUsed; i < s.Length; i++)
            {
                sb.Append(s[i]);
            }


            return sb.ToString();
        }

        /// <summary>
        /// Reads a NUL-terminated buffer: copying stops at the first '\0', so {'a','b','\0','c'}
        /// gives "ab", and an array with no NUL is copied whole. This is a plain static method, not
        /// an extension.
        /// </summary>
        public static string FromChars(char[] chars)
        {
            if (chars == null) { return null; }

            StringBuilder sb = new StringBuilder();
            foreach (var c in chars)
            {
                if (c == (char)0) { break; }
                sb.Append(c);
            }

            return sb.ToString();
        }

        public static string RemoveLeadingZeros(this string s)
        {
            return s.RemoveLeadingCharacters('0');
        }

        /// <summary>
        /// bLook stays true only while every character so far equals leadingChar; the first
        /// different character clears it, so later occurrences are kept. "00100" with '0' gives
        /// "100", and "000" gives an empty string.
        /// </summary>
        public static string RemoveLeadingCharacters(this string s, char leadingChar)
        {
            if (s == null) { return null; }
            StringBuilder sb = new StringBuilder();

            bool bLook = true;
            foreach (var c in s)
            {
                if (!((c == leadingChar) && bLook))
                {
                    bLook = false;
                    sb.Append(c);
                }
            }


            return sb.ToString();
        }

        /// <summary>
        /// Null becomes an empty string here, not null. Angle brackets become the markers _GT_ and
        /// _LT_, except in text starting with "CommandTimeoutSecs", which is returned unchanged
        /// whatever it holds.
        /// </summary>
        public static string RemoveBadWebChars(this string s)
        {
            if (s == null) { return string.Empty; }

            if (s.StartsWith("CommandTimeoutSecs"))
            {
                return s;
            }

            s = s.Replace(">", "_GT_").Replace("<", "_LT_");
            return s;
        }

        public static string RemoveDomain(this string s)
        {
            if (s == null) { return null; }
            return s.Substring(s.LastIndexOf('\\') + 1);
        }

        /// <summary>
        /// Turns tab, CR and LF into spaces and collapses each run of spaces to one, so "a\r\n\tb"
        /// gives "a b". Leading and trailing spaces are reduced to one but kept. lastChar holds the
        /// last appended character, so the comparison sees converted values.
        /// </summary>
        public static string Strip(this string s)
        {
            StringBuilder sb = new StringBuilder();
            char? newChar = null;
            char? lastChar = null;

            foreach (char c in s)
            {
                newChar = c;
                //converting any CR or LF or TAB's to spaces
                if (c == '\t' || c == '\n' || c == '\r') { newChar = ' '; }

                //Removing consecutive spaces
                if ((newChar == ' ') && (newChar == lastChar))
                {
                    continue;
                }

                sb.Append(newChar);
                lastChar = newChar;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Replaces each character found in chars with a single space, one for one, so the length
        /// is kept and nothing is collapsed.
        /// </summary>
        public static string Strip(this string s, char[] chars)
        {
            StringBuilder sb = new StringBuilder();
            char? newChar = null;

            foreach (char c in s)
            {
                newChar = c;

                foreach (char cTest in chars)
                {
                    if (c == cTest) { newChar = ' '; break; }
                }

                sb.Append(newChar);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Does the same replacement as the Strip overload above, then right-pads with spaces up to
        /// len. A longer result is not cut, so len is a minimum: "a,b" with ',' and 5 gives "a b
        /// ".
        /// </summary>
        public static string StripAndPad(this string s, char[] chars, int len)
        {
            StringBuilder sb = new StringBuilder();
            char? newChar = null;

            foreach (char c in s)
            {
                newChar = c;

                foreach (char cTest in chars)
                {
                    if (c == cTest) { newChar = ' '; break; }
                }

                sb.Append(newChar);
            }

            for (int i = sb.Length; i < len; i++)
            {
                sb.Append(' ');
            }

            return sb.ToString();
        }

        /// <summary>
        /// Trims the given characters from both ends, then left-pads to len; PadLeft leaves a
        /// string that is already long enough as it is.
        /// </summary>
        public static string TrimAndPadLeft(this string s, int len, char paddingChar, char[] trimmingChars)
        {
            return s.Trim(trimmingChars).PadLeft(len, paddingChar);
        }

        /// <summary>
        /// Trims only spaces, so " 42 " with len 5 and '0' gives "00042".
        /// </summary>
        public static string TrimAndPadLeft(this string s, int len, char paddingChar)
        {
            char[] trimmingChars = new char[] { ' ' };
            return s.TrimAndPadLeft(len, paddingChar, trimmingChars);
        }

        /// <summary>
        /// Removes one trailing copy of sTrimIfExists by way of Right and Left. The length must be
        /// strictly greater, so a string equal to the suffix is kept, and only one copy goes:
        /// "1.0.0" with ".0" gives "1.0".
        /// </summary>
        public static string TrimEnd(this string s, string sTrimIfExists)
        {
            if ((s == null) || (sTrimIfExists == null)) { return s; }
            var trimLen = sTrimIfExists.Length;
            if ((s.Length > trimLen) && (s.Right(trimLen) == sTrimIfExists))
            {
                return s.Left(s.Length - trimLen);
            }
            return s;
        }

        /// <summary>
        /// Truncate any version number with 3 decimal points
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string TrimVersion(this string s)
        {
            if (s == null) { return null; }
            if (s.CountChar('.') > 2)
            {
                return s.TrimEnd(".0");
            }
            return s;
        }

        public static int CountChar(this string s, char cToCount)
        {
            if (s == null) { return 0; }

            int count = 0;
            foreach (var c in s)
            {
                if (c == cToCount) { count++; }
            }
            return count;
        }

        /// <summary>
        /// Null or empty input gives 0 through EIntNull.Zero.
        /// </summary>
        public static int ToInteger(this string s)
        {
            return s.ToInteger(EIntNull.Zero);

        }

        /// <summary>
        /// The EIntNull choice applies only to null or empty input. Any other text that
        /// int.TryParse rejects, such as "abc" or a value beyond Int32 range, gives 0, because
        /// TryParse sets its output to 0 on failure. Any choice other than Zero, including an
        /// undefined enum value, gives -1.
        /// </summary>
        public static int ToInteger(this string s, EIntNull e)
        {
            if (string.IsNullOrEmpty(s))
            {
                
                switch (e)
                {
                    case EIntNull.Zero:
                        return 0;
                    case EIntNull.NegOne:
                    default:
                        return -1;
                }
            }

            int i = 0;
            int.TryParse(s, out i);
            return i;
        }

        /// <summary>
        /// Unlike ToInteger, unparseable, null and empty input all give null, so a parsed 0 stays
        /// distinct from failure.
        /// </summary>
        public static int? ToIntegerOrNull(this string value)
        {
            if (Int32.TryParse(value, out int output)) { return output; }
            return null;
        }

        /// <summary>
        /// Parses with the current culture, so the decimal separator depends on it; both failure
        /// and empty input give 0.
        /// </summary>
        public static double ToDouble(this string s)
        {
            if (string.IsNullOrEmpty(s)) { return 0d; }

            double d = 0d;
            double.TryParse(s, out d);
            return d;
        }

        /// <summary>
        /// Gives null only for null or empty input; text that fails to parse gives 0, since
        /// TryParse writes 0 to d. ToDecimalOrNull below does the same.
        /// </summary>
        public static decimal? ToDecimal(this string s)
        {
            if (string.IsNullOrEmpty(s)) { return null; }

            decimal d = 0m;
            decimal.TryParse(s, out d);
            return d;
        }

        public static decimal? ToDecimalOrNull(this string s)
        {
            if (string.IsNullOrEmpty(s)) { return null; }

            decimal d = 0m;
            decimal.TryParse(s, out d);
            return d;
        }

        /// <summary>
        /// Empty input and unparseable text both give 0.
        /// </summary>
        public static long ToLong(this string s)
        {
            if (string.IsNullOrEmpty(s)) { return 0; }

            long l = 0;
            long.TryParse(s, out l);
            return l;
        }

        /// <summary>
        /// Gives null only for null or empty input; unparseable text gives 0.
        /// </summary>
        public static long? ToLongOrNull(this string s)
        {
            if (string.IsNullOrEmpty(s)) { return null; }

            long l = 0;
            long.TryParse(s, out l);
            return l;
        }

        /// <summary>
        /// bool.TryParse accepts "True" or "False" in any casing and sets result to false on other
        /// text, so defaultValue is returned only for null or empty input; ToBool("yes", true)
        /// gives false.
        /// </summary>
        public static bool ToBool(this string s, bool defaultValue = false)
        {
            bool result = defaultValue;

            if (string.IsNullOrEmpty(s)) { return result; }

            try
            {
                bool.TryParse(s, out result);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error converting {s} to bool", ex);
            }

            return result;
        }

        /// <summary>
        /// Gives null only for null or empty input; text that is not a boolean word gives false.
        /// </summary>
        public static bool? ToBoolOrNull(this string s)
        {
            if (string.IsNullOrEmpty(s)) { return null; }

            bool result;

            try
            {
                bool.TryParse(s, out result);
            }
            catch (Exception ex)
            {
                throw new Exception($"Error converting {s} to bool", ex);
            }

            return result;
        }

        /// <summary>
        /// Parses with the current culture, or with en-CA when isCanadian is set. A parse failure
        /// is rethrown wrapped with the input text rather than giving null, so only null or empty
        /// input yields null.
        /// </summary>
        public static DateTime? ToDateTimeOrNull(this string s, bool isCanadian = false)
        {
            try
            {
                if (string.IsNullOrEmpty(s))
                {
                    return null;
                }
                else
                {
                    if (isCanadian)
                    {
                        return DateTime.Parse(s, new CultureInfo("en-CA", false));
                    }
                    else
                    {
                        return DateTime.Parse(s);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Unable to parse date from " + s, ex);
            }
        }

        /// <summary>
        /// Accepts an optional leading minus followed by ASCII digits, with no plus sign, spaces or
        /// separators. It checks form only, so values beyond Int32 range still match, unlike
        /// IsNumeric. In .NET, $ also matches before a final newline, so "12\n" passes. The timeout
        /// limits each match to 100 ms.
        /// </summary>
        public static bool IsInteger(this string s)
        {
            Regex r = new Regex("^-[0-9]+$|^[0-9]+$", RegexOptions.None, TimeSpan.FromMilliseconds(100));
            return r.Match(s).Success;
        }

        /// <summary>
        /// Digits only, so "0" and "007" pass, while "-1", "+1" and "" fail.
        /// </summary>
        public static bool IsWholeNumber(this string s)
        {
            Regex r = new Regex("^[0-9]+$", RegexOptions.None, TimeSpan.FromMilliseconds(100)); //positive whole numbers (with zero)
            return r.Match(s).Success;
        }

        /// <summary>
        /// A whole number not made only of zeros: "0" and "000" give false, while "010" gives true.
        /// </summary>
        public static bool IsNaturalNumber(this string s)
        {
            if (!s.IsWholeNumber()) { return false; }
            if (s.IsEmptyBlankOrZeros()) { return false; }

            return true;
        }

        /// <summary>
        /// Null counts as blank, but the empty string does not match [ 0]+ and gives false; any mix
        /// of spaces and zeros, such as " 00 ", gives true.
        /// </summary>
        public static bool IsEmptyBlankOrZeros(this string s)
        {
            if (s == null) { return true; }

            Regex r = new Regex("^[ 0]+$", RegexOptions.None, TimeSpan.FromMilliseconds(100));
            return r.Match(s).Success;
        }


        /// <summary>
        /// Adds a space before an uppercase letter whose predecessor is not uppercase, never before
        /// the first character, so runs of capitals stay together: "MyHTTPValue" gives "My
        /// HTTPValue".
        /// </summary>
        public static string InsertSpacesBeforeCaps(this string s)
        {
            StringBuilder sb = new StringBuilder();
            int loop = 0;
            char lastChar = ' ';
            foreach (char c in s)
            {
                if (loop != 0)
                {
                    if (char.IsUpper(c) && !char.IsUpper(lastChar))
                    {
                        sb.Append(" ");
                    }
                }
                sb.Append(c);
                lastChar = c;
                loop++;
            }
            return sb.ToString();
        }

        public static string InsertSpacesAtInterval(this string s, int interval)
        {
            return InsertAtInterval(s, " ", interval);
        }

        /// <summary>
        /// Appends insertValue after every interval characters, including after a final full group:
        /// "abcdef" with "-" and 3 gives "abc-def-". An interval of 1 or less inserts after every
        /// character.
        /// </summary>
        public static string InsertAtInterval(this string s, string insertValue, int interval)
        {
            StringBuilder sb = new StringBuilder();
            int loop = 0;
            foreach (char c in s)
            {
                sb.Append(c);
                if (loop >= interval - 1)
                {
                    sb.Append(insertValue);
                    loop = 0;
                }
                else
                {
                    loop++;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Null gives a pair of quote characters, since interpolation writes null as empty text.
        /// </summary>
        public static string AddQuotes(this string s)
        {
            return $"\"{s}\"";
        }

        /// <summary>
        /// With YYYYMMDDOnly and exactly eight characters, the year, month and day are cut from
        /// positions 0-3, 4-5 and 6-7; otherwise the text goes to ToDateTimeOrNull with the current
        /// culture. Null or empty input gives DateTime.MinValue. Any exception from
        /// Convert.ToInt32, the DateTime constructor or the parse is rethrown with its message and
        /// the input text.
        /// </summary>
        public static DateTime ToDateTime(this string s, Boolean YYYYMMDDOnly)
        {
            DateTime convertedDate = DateTime.MinValue;
            try
            {
                if (String.IsNullOrEmpty(s))
                {
                    return convertedDate;
                }
                if (YYYYMMDDOnly && s.Length == 8 && s != null)
                {
                    Int32 year = Convert.ToInt32(s.Substring(0, 4));
                    Int32 month = Convert.ToInt32(s.Substring(4, 2));
                    Int32 day = Convert.ToInt32(s.Substring(6, 2));

                    convertedDate = new DateTime(year, month, day, 0, 0, 0);
                    // The built date can only equal MinValue when the digits give year 1, month 1,
                    // day 1, and only then is the text parsed again in the general way.
                    if (convertedDate <= DateTime.MinValue)
                    {
                        convertedDate = s.ToDateTimeOrNull(false) ?? new DateTime();
                    }
                }
                else
                {
                    return s.ToDateTimeOrNull(false) ?? default;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("(StringEx.ConvertToDate) " + ex.Message + "   " + (s ?? "empty"));
            }
            return convertedDate;
        }

        /// <summary>
        /// Replaces only null with na; an empty string is returned unchanged, while
        /// DefaultIfNullOrEmpty replaces both.
        /// </summary>
        public static string DefaultIfEmpty(this string s, string na)
        {
            if (s == null) { return na; }
            return s;
        }

        public static string DefaultIfNullOrEmpty(this string s, string na)
        {
            if (String.IsNullOrEmpty(s)) { return na; }
            return s;
        }

        /// <summary>
        /// With bNullEqualsEmpty set, nulls become empty strings first, so null equals "" and "  ".
        /// Without it, two nulls are equal and null never equals text. Non-null values are compared
        /// after Trim, ordinal and case-sensitive, so " a " equals "a".
        /// </summary>
        public static bool NullCheckEquals(this string str1, string str2, bool bNullEqualsEmpty)
        {
            if (bNullEqualsEmpty)
            {
                if (str1 == null) { str1 = ""; }
                if (str2 == null) { str2 = ""; }
            }

            //both null, return true
            if ((str1 == null) && (str2 == null)) { return true; }

            //one null, one not, return false
            if ((str1 == null) || (str2 == null)) { return false; }

            //so just do a regular string comparison.  Trimming ensures empty spaces are not significant
            return str1.Trim() == str2.Trim();
        }

        /// <summary>
        /// Only the space character counts: a string holding a tab or newline is not blank here,
        /// unlike with string.IsNullOrWhiteSpace.
        /// </summary>
        public static bool IsNullOrOnlySpaces(this string s)
        {
            if (s == null || s.Length == 0) return true;
            return String.IsNullOrEmpty(s.Replace(" ", "")); //Will remove all the spaces.
        }

        /// <summary>
        /// Works on any object's ToString. A space goes before each run of ASCII capitals or '('
        /// characters, so adjacent ones share one space, and the final Trim drops the space added
        /// before a leading capital: "OrderTotal(Usd)" gives "Order Total (Usd)". Null or
        /// space-only text gives null.
        /// </summary>
        public static string ToDisplayString(this object obj)
        {
            if (obj == null) { return null; }
            string output = obj.ToString();
            string sRet = string.Empty;
            bool bAdded = false;
            if (output.IsNullOrOnlySpaces()) { return null; }
            foreach (var c in output)
            {
                if (((c <= 'Z') && (c >= 'A')) || c == '(')
                {
                    if (!bAdded)
                        sRet += " ";
                    bAdded = true;
                }
                else
                {
                    bAdded = false;
                }
                sRet += c;
            }

            return sRet.Trim();
        }

        /// <summary>
        /// Null or space-only input is returned as it is, not trimmed to empty; anything else has
        /// all surrounding whitespace trimmed.
        /// </summary>
        public static string SafeTrim(this string str)
        {
            if (str.IsNullOrOnlySpaces()) { return str; }
            return str.Trim();
        }

        /// <summary>
        /// char.IsLetter follows Unicode, so letters from any script count.
        /// </summary>
        public static bool StartsWithLetter(this string s)
        {
            if (string.IsNullOrEmpty(s)) { return false; }
            return char.IsLetter(s[0]);
        }

        /// <summary>
        /// Removes each 'A' and maps 'D' to '-'. 'C' becomes '*' when isRT is set and '/'
        /// otherwise, and 'B' becomes '*' only when isRT is set; lowercase letters are left alone.
        /// After spaces are trimmed, trimLeadingSlashOnly strips leading slashes only and wins over
        /// trimSlashes, which otherwise strips both ends: "A12C34C" gives "12/34".
        /// </summary>
        public static string MicrSlashesAndDashes(this string value, bool trimSlashes = true, bool isRT = false, bool trimLeadingSlashOnly = false)
        {
            if (value == null) { return null; }

            if (isRT == true)
            {
                value = value.Replace("A", string.Empty).Replace('C', '*').Replace('B', '*').Replace('D', '-');
            }
            else
            {
                value = value.Replace("A", "").Replace('C', '/').Replace('D', '-');
            }
             
            if (trimLeadingSlashOnly == true)
            {
                return value.Trim().TrimStart('/');
            }
            else if (trimSlashes == false)
            {
                return value.Trim();
            }
            else
            {
                return value.Trim().Trim('/');
            }
        }

        /// <summary>
        /// Gives false when either argument is null; otherwise does an ordinal, case-sensitive
        /// Contains.
        /// </summary>
        public static bool NullOrContains(this string s, string value)
        {
            if (s == null || value == null) { return false; }
            return s.Contains(value);
        }

        /// <summary>
        /// Truncates string right
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toSize"></param>
        /// <returns></returns>
        public static string TruncateRight(this string value, int toSize)
        {
            // Keeps the first toSize characters and cuts the rest from the right.
            if (value == null) { return null; }
            if (value.Length > toSize) { return value.Substring(0, toSize); }
            return value;
        }

        /// <summary>
        /// Truncates string left
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toSize"></param>
        /// <returns></returns>
        public static string TruncateLeft(this string value, int toSize)
        {
            // Keeps the last toSize characters, so "abcdef" cut to 4 gives "cdef".
            if (value == null) { return null; }
            if (value.Length > toSize) { return value.Substring(value.Length - toSize); }

            return value;
        }

        /// <summary>
        /// Inserts suffix between name and extension, so a path ending in scan.tif with "_1" ends
        /// in scan_1.tif. A bare file name has no directory part, GetDirectoryName returns empty,
        /// and the name comes back without the suffix; a blank filename or suffix also returns
        /// filename unchanged.
        /// </summary>
        public static string AddSuffixToFilename(this string filename, string suffix)
        {
            if (filename.IsNullOrOnlySpaces() || suffix.IsNullOrOnlySpaces()) { return filename; }
            var pathToFile = Path.GetDirectoryName(filename);
            if (string.IsNullOrEmpty(pathToFile)) { return filename; }

            var fileNameOnly = Path.GetFileNameWithoutExtension(filename);
            var extension = Path.GetExtension(filename);
            return Path.Combine(pathToFile, fileNameOnly + suffix + extension);
        }

        /// <summary>
        /// Upper-cases only the first character with the current culture and leaves the rest as
        /// given, so "hELLO" gives "HELLO".
        /// </summary>
        public static string CapitalizeFirstLetter(this string s)
        {
            if (s == null || s.Length == 0) { return s; }

            string firstLetter = s[0].ToString().ToUpper();
            if (s.Length == 1) { return firstLetter; }
            return firstLetter + s.Substring(1);
        }

        public static string ToStringOrEmpty(this object value)
        {
            if (value != null) { return value.ToString(); }
            return "";
        }

        /// <summary>
        /// Whitespace-only text also maps to null.
        /// </summary>
        public static string ToStringOrNullIfEmpty(this object value)
        {
            if (value == null) { return null; }
            if (string.IsNullOrWhiteSpace(value.ToString())) { return null; }
            return value.ToString();
        }

        /// <summary>
        /// Keeps ASCII letters, digits, '.' and '_' only, so spaces, hyphens and accented letters
        /// are dropped: "my file-1.pdf" gives "myfile1.pdf".
        /// </summary>
        public static string RemoveSpecialCharacters(this string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Unlike RemoveNonNumerics, blank input (null, empty or whitespace) is returned as given,
        /// and char.IsDigit also keeps decimal digits from other scripts.
        /// </summary>
        public static string RemoveNonNumeric(this string value)
        {
            if (string.IsNullOrWhiteSpace(value)) { return value; }
            return new string(value.Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// Behaves like TruncateRight, except that empty input is also returned as given.
        /// </summary>
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value)) { return value; }
            if (value.Length > maxLength) { return value.Substring(0, maxLength); }
            return value;
        }

        /// <summary>
        /// Int32 text only: "12.5" or a value beyond Int32 range gives false, while TryParse allows
        /// a leading sign and surrounding whitespace.
        /// </summary>
        public static bool IsNumeric(this string value)
        {
            if (Int32.TryParse(value, out _)) { return true; }
            return false;
        }

        /// <summary>
        /// This makes sure that the values are Escaped correctly. 
        /// </summary>
        ///  <param name="sb"></param>
        ///  <param name="first"></param>
        ///  <param name="last"></param>
        /// <param name="value"></param>
        public static void AppendEscapedValue(this string value, StringBuilder sb, bool first = false, bool last = false)
        {

            // This code will make sure that the data is Correctly escaped without violating the CSV file format.
            // There are several scenario's that come into play.
            // A value with a backslash is quoted, and its quotes doubled, further down.
            if (value.Contains(",") && !value.Contains("\\"))
            {
                // Only a value with a comma and no backslash comes here. It is quoted with its
                // inner quotes doubled, then appended by the branch below, since it still has no
                // backslash: a,"b becomes "a,""b".
                value = $"\"{value.Replace("\"", "\"\"")}\"";
            }

            // If there is no backslash in the value, append it as it is.
            if (!value.Contains("\\"))
            {
                // the below condition will add the separating comma unless this is the first field.
                if (!first)
                {
                    // Every field but the first is preceded by a comma, and the last one ends the
                    // record with a newline.
                    sb.Append(',');
                }
                sb.Append(value);

                if (last)
                {
                    sb.AppendLine();
                    return;
                }
            }
            else
            {
                if (!first)
                {
                    // A value with a backslash is always quoted, comma or not; the opening quote
                    // follows the separator comma, so a middle field C:\a is written as ,"C:\a".
                    sb.Append(",\"");
                }
                else
                {
                    sb.Append('"');
                }

                sb.Append(value.Replace("\"", "\"\""));

                if (last)
                {
                    sb.AppendLine("\"");
                    return;
                }
                // A field that is not last closes its quote here; the last one closed it together
                // with the line break.
                sb.Append('"');
            }
        }

        /// <summary>
        /// Checks if this string as well as the compareTo is null or empty
        /// </summary>
        ///  <param name="value"></param>
        ///  <param name="compareTo"></param>
        public static bool BothNullOrEmpty(this string value, string compareTo)
        {
            // Uses IsNullOrWhiteSpace, so spaces or tabs on either side also count as empty.
            bool returnBool = false;
            if (string.IsNullOrWhiteSpace(value) && string.IsNullOrWhiteSpace(compareTo))
            {
                returnBool = true;
            }

            return returnBool;
        }

        public static bool IsValidIPAddress(this string value)
        {
            // IPAddress.TryParse accepts both IPv4 and IPv6 text.
            bool returnBool = false;
            if (IPAddress.TryParse(value, out IPAddress _))
            {
                returnBool = true;
            }

            return returnBool;
        }

        public static bool IsValidUrl(this string value)
        {
            // Requires an absolute URI with an http or https scheme; relative paths and ftp or
            // file URIs give false.
            return Uri.TryCreate(value, UriKind.Absolute, out Uri uriResult) && (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Reads the text as a count of hundredths, divides it by 100 and shows two decimals:
        /// "12345" gives "123.45". The format has no required integer digit, so "50" gives ".50".
        /// Text Convert.ToDecimal cannot read is returned unchanged, and the separator follows the
        /// current culture.
        /// </summary>
        public static string ToCurrency(this string value)
        {
            try
            {
                return string.Format("{0:#.00}", Convert.ToDecimal(value) / 100);
            }
            catch (Exception)
            {
                return value;
            }
        }

        public static bool ContainsValue(this string source, string value, StringComparison comparison = StringComparison.OrdinalIgnoreCase)
        {
            // Case-insensitive ordinal by default. A null source gives false, because the lifted
            // comparison of null with 0 is false. An empty value is found at index 0, so it
            // matches any non-null source.
            return source?.IndexOf(value, comparison) >= 0;
        }

        /// <summary>
        /// Null and empty are treated as equal; otherwise the comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        public static bool AreEqual(this string a, string b)
        {
            if (string.IsNullOrEmpty(a)) { return string.IsNullOrEmpty(b); }
            return string.Equals(a, b);
        }

        /// <summary>
        /// Uses folder1 when it has text, else folder2, with the placeholder replaced by code (a
        /// null code counts as empty). Doubled backslashes are collapsed to one everywhere except a
        /// leading pair, which keeps a \\server prefix. If both folders are empty, folder2 is
        /// returned as given.
        /// </summary>
        public static string FolderOverride(string folder1, string folder2, string code, string codePlaceHolder = "{CODE}")
        {
            var actualCode = code == null ? "" : code;
            var start = 0;
            if (!string.IsNullOrEmpty(folder1))
            {
                var temp = folder1.Replace(codePlaceHolder, actualCode);
                if (temp.StartsWith(@"\\"))
                    start = 2;
                // This binds to the ReplaceStartingAt overload taking old and new strings. With
                // code "7", @"\\srv\\{CODE}\x" becomes @"\\srv\\7\x", start is 2, and the result
                // is @"\\srv\7\x".
                return temp.ReplaceStartingAt(start, @"\\", @"\");
            }
            if (!string.IsNullOrEmpty(folder2))
            {
                var temp = folder2.Replace(codePlaceHolder, actualCode);
                if (temp.StartsWith(@"\\"))
                    start = 2;
                return temp.ReplaceStartingAt(start, @"\\", @"\");
            }
            return folder2;
        }
        
        /// <summary>
        /// This function replaces every occurrence of oldValue with newValue from startIndex onward.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="startIndex"></param>
        /// <param name="oldValue"></param>
        /// <param name="newValue"></param>
        public static string ReplaceStartingAt(this string value, int startIndex, string oldValue, string newValue)
        {
            // An out-of-range startIndex returns value unchanged. Otherwise the first startIndex
            // characters are kept as they are and each oldValue in the rest is replaced, so a
            // match straddling startIndex is not: "aaXaaX" from 3 with "X" to "Y" gives "aaXaaY".
            if (startIndex >= value.Length || startIndex < 0)
            {
                return value;
            }

            if (startIndex == 0)
            {
                return value.Replace(oldValue, newValue);
            }
            else
            {
                return value.Substring(0, startIndex) + value.Substring(startIndex).Replace(oldValue, newValue);
            }
        }

        /// <summary>
        /// This function will replace the %DD,%YYYY...etc with the current date and time.
        /// </summary>
        /// <param name="value"></param>
        public static string ReplaceDateTimeTokens(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }

            // The clock is read once, so every token comes from the same moment.
            var now = DateTime.Now;

            if (value.ContainsValue(DayToken))
            {
                value = value.Replace(DayToken, now.ToString("dd"));
            }

            if (value.ContainsValue(MonthToken))
            {
                value = value.Replace(MonthToken, now.ToString("MM"));
            }

            // The four-digit year goes before the two-digit one because %YY is a prefix of %YYYY;
            // in the other order "%YYYY" would become the two-digit year followed by "YY".
            if (value.ContainsValue(YearToken4))
            {
                value = value.Replace(YearToken4 , now.ToString("yyyy"));
            }

            if (value.ContainsValue(YearToken2))
            {
                value = value.Replace(YearToken2, now.ToString("yy"));
            }

            if (value.ContainsValue(HourToken))
            {
                // DateTime.Hour is on a 24-hour clock, and D2 pads to two digits, so 7 becomes
                // "07".
                value = value.Replace(HourToken, now.Hour.ToString("D2"));
            }

            if (value.ContainsValue(MinuteToken))
            {
                value = value.Replace(MinuteToken, now.Minute.ToString("D2"));
            }

            if (value.ContainsValue(SecondToken))
            {
                value = value.Replace(SecondToken, now.Second.ToString("D2"));
            }

            return value;
        }
        /// <summary>
        /// Holds lower-case names without the dot and is consulted only when the target is MIXED or
        /// blank; IsImageExtensionMatch lower-cases its input before the lookup.
        /// </summary>
        private static readonly HashSet<string> ValidExtensions = new HashSet<string> { "png", "jpg", "bmp", "tif", "tiff", "jpeg", "pdf", "gif" };

        /// <summary>
        /// This method returns true if the given string is TIFF extension.
        /// </summary>
        /// <param name="extension"></param>
        public static bool IsTiffExtension(this string extension)
        {
            // Removes every dot, not only a leading one, and upper-cases, so ".tif", "TIFF" and
            // "t.if" all match.
            extension = extension.Replace(".", "").ToUpper();
            if (extension == "TIF" || extension == "TIFF")
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// This method returns true if the given string is JPG extension.
        /// </summary>
        /// <param name="extension"></param>
        public static bool IsJpgExtension(this string extension)
        {
            // Normalised the same way as IsTiffExtension, so ".jpeg" and "JPG" both match.
            extension = extension.Replace(".", "").ToUpper();
            if (extension == "JPG" || extension == "JPEG")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This method returns true if the given string is PDF extension.
        /// </summary>
        /// <param name="extension"></param>
        public static bool IsPdfExtension(this string extension)
        {
            extension = extension.Replace(".", "").ToUpper();
            if (extension == "PDF")
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// This method returns true if the given string is image format extension
        /// </summary>
        /// <param name="extension"></param>
        /// <param name="extensionToMatch"></param>
        public static bool IsImageExtensionMatch(this string extension, string extensionToMatch)
        {
            // Both sides are reduced to dotless upper case. A MIXED or blank target accepts any
            // extension in ValidExtensions. Otherwise TIF/TIFF and JPG/JPEG count as equal pairs
            // and anything else must match exactly: ".jpeg" against "JPG" is true, and ".png"
            // against "MIXED" is true.
            bool isMatch = false;
            extension = extension.Replace(".", "").ToUpper();
            extensionToMatch = extensionToMatch.Replace(".", "").ToUpper();

            if (extensionToMatch == "MIXED" || string.IsNullOrWhiteSpace(extensionToMatch))
            {
                if (ValidExtensions.Contains(extension.ToLower()))
                {
                    isMatch = true;
                }
            }
            else if (extensionToMatch.IsTiffExtension() && extension.IsTiffExtension())
            {
                isMatch = true;
            }
            else if (extensionToMatch.IsJpgExtension() && extension.IsJpgExtension())
            {
                isMatch = true;
            }
            else if (extensionToMatch.IsPdfExtension() && extension.IsPdfExtension())
            {
                isMatch = true;
            }
            else
            {
                isMatch = extension == extensionToMatch;
            }

            return isMatch;
        }
        /// <summary>
        /// This method will change the image format (e.g: .BMP to .TIFF)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="toExtension"></param>
        public static string ChangeToExtension(this string value, string toExtension)
        {
            try
            {
                // A TIFF path keeps its name; any other path gets toExtension through
                // Path.ChangeExtension. Any exception, such as the one null input causes, returns
                // value unchanged.
                if (Path.GetExtension(value).IsTiffExtension() == false)
                {
                    return System.IO.Path.ChangeExtension(value, toExtension);
                }

                return value;
            }
            catch(Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// This function will remove any 'A', replace any 'B' or 'C' with '*' and any 'D' with '-' in a routing number.
        /// </summary>
        /// <param name="routingNumber"></param>
        public static string ReplaceRoutingNumberCharacters(this string routingNumber)
        {
            // Maps letters like MicrSlashesAndDashes with isRT set, but slashes are trimmed before
            // spaces, so slashes behind outer spaces remain: " /12/ " gives "/12/". Blank input is
            // returned as given.
            if (string.IsNullOrWhiteSpace(routingNumber))
            {
                return routingNumber;
            }

            return routingNumber.Replace("A", string.Empty).Replace('C', '*').Replace('B', '*').Replace('D', '-').Trim('/').Trim();
        }
        /// <summary>
        /// This function will remove the leading zeroes of string
        /// </summary>
        /// <param name="value"></param>
        public static string TrimLeadingZeroes(this string value)
        {
            // A single character is returned as it is, so "0" stays "0", but a longer all-zero
            // string such as "000" becomes empty; whitespace-only input is returned unchanged.
            if (!string.IsNullOrWhiteSpace(value) && value.Length > 1)
            {
                return value.TrimStart('0');
            }

            return value;
        }

        /// <summary>
        /// This function will replace any date tokens with the provided date
        /// </summary>
        /// <param name="source"></param>
        /// <param name="dt"></param>
        public static string FormatWithDate(this string source, DateTime dt)
        {
            // Each replacement works on the previous result, so longer patterns come first: YYYY
            // before YY, YYMMDD before MM and DD, HHMM before HH. Matching is case-sensitive; a
            // lone MM is the month, while the MM inside HHMMSS, MMSS and MMSSFFF, and lowercase
            // mm, mean minutes. The inserted digits cannot match later patterns, but capitals in
            // ordinary text can, such as the DD and SS in "ADDRESS". "YYYYMMDD" gives the
            // four-digit year, month and day.
            return source.Replace("YYYY", dt.ToString("yyyy"))
                .Replace("YYMMDD", dt.ToString("yyMMdd"))
                .Replace("HHMMSS", dt.ToString("HHmmss"))
                .Replace("SSMMHH", dt.ToString("ssmmHH"))
                .Replace("MMSSFFF", dt.ToString("mmssfff"))
                .Replace("HHMM", dt.ToString("HHmm"))
                .Replace("MMSS", dt.ToString("mmss"))
                .Replace("MM", dt.ToString("MM"))
                .Replace("DD", dt.ToString("dd"))
                .Replace("HH", dt.ToString("HH"))
                .Replace("mm", dt.ToString("mm"))
                .Replace("SS", dt.ToString("ss"))
                .Replace("YY", dt.ToString("yy"));
        }

        public static bool IsAllZeros(this string source)
        {
            // Null or empty input gives false, unlike IsEmptyBlankOrZeros, which also accepts
            // spaces and treats null as true.
            return !string.IsNullOrEmpty(source) && source.All(c => c == '0');
        }

        /// <summary>
        /// Chooses what ToInteger returns for null or empty text: Zero gives 0 and NegOne gives -1.
        /// </summary>
        public enum EIntNull
        {
            Zero = 0,
            NegOne = 1,
        }
    }
}
