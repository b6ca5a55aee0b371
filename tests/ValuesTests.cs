/*
 * Pins the behaviour of small helper routines through input and output pairs: MICR and
 * routing-number checks, range files, enum descriptions, image headers, random digits, timing, XML
 * attribute readers, exception text, conversions, string clean-up and date arithmetic. Each test
 * class stands alone; only RangeListTests uses TestBase's temporary folder, for the range file it
 * loads. One test pins the current culture and restores it in a finally block so later tests see
 * the culture they started with.
 */
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.Text;
using System.Xml.Linq;
using MelsaRia.Internal.Extensions;
using MelsaRia.Tools;
using MelsaRia.Tools.Extensions;
using MelsaRia.Tools.Types;
using Xunit;

namespace MelsaRia.Tests
{
    public class MicrTests
    {
        [Theory]
        [InlineData("021000021", true)]
        [InlineData("021000022", false)]
        [InlineData("02100002", false)]
        [InlineData("02100002A", false)]
        public void ChecksRoutingNumbers(string routing, bool valid)
        {
            // Changing only the last digit fails the check, and an eight-digit value or one with a
            // letter is refused.
            Assert.Equal(valid, Micr.IsRoutingNumberValid(routing));
        }

        [Fact]
        public void ChecksAccountsAndCheckNumbers()
        {
            Assert.True(Micr.IsValidRT("021000021"));
            Assert.False(Micr.IsValidRT("021000022"));
            Assert.True(Micr.IsValidAccount("0012345"));
            Assert.False(Micr.IsValidAccount("000"));
            Assert.False(Micr.IsValidCheckNum("12A"));

            // The twenty digits between the markers come back as only their first eighteen,
            // 123456789012345678.
            Assert.Equal(123456789012345678L, Micr.GetIXAccountNum("C1234-5678-9012-3456-7890C"));
            // The leading space and trailing slash are ignored around the digits; a blank field
            // gives null rather than throwing.
            Assert.Equal(1001L, Micr.GetIXCheckNum(" 1001/"));
            Assert.Null(Micr.GetIXCheckNum(" "));
            // Text with no digits throws, and the message quotes the input.
            Assert.Equal("Unable to get IXAccountNum from CC", Assert.Throws<Exception>(() => Micr.GetIXAccountNum("CC")).Message);
        }
    }

    public class RangeListTests : TestBase
    {
        /// <summary>
        /// Writes the text to a file in this test's folder and loads it through LoadFile, as the
        /// code under test reads files only.
        /// </summary>
        private RangeList Load(string text)
        {
            var file = Path.Combine(Folder, "ranges.txt");
            File.WriteAllText(file, text);
            var list = new RangeList();
            list.LoadFile(file);
            return list;
        }

        [Fact]
        public void LoadsNumbersAndRanges()
        {
            // The blank middle line is skipped, and the range includes both ends, so 100 and 199
            // exist but 200 does not.
            var list = Load("5\n\n100-199\n");

            Assert.True(list.Exists(5));
            Assert.True(list.Exists("100"));
            Assert.True(list.Exists(199));
            Assert.False(list.Exists(200));
            Assert.False(list.Exists(6));
            // A string lookup that is not a number throws rather than returning false.
            Assert.Throws<Exception>(() => list.Exists("many"));
        }

        [Theory]
        [InlineData("1\n20-10", "Line 2. Ranges must be numeric. 20-10")]
        [InlineData("abc", "Line 1. Ranges must be numeric. abc")]
        [InlineData("1\n2\n1-2-3", "Line 3. Too many dashes. 1-2-3")]
        public void RefusesABadLineNamingIt(string text, string message)
        {
            // The outer message names the load; the inner one gives the one-based line number,
            // counting blank lines, and the offending text.
            var ex = Assert.Throws<Exception>(() => Load(text));
            Assert.StartsWith("Error loading", ex.Message);
            Assert.Equal(message, ex.InnerException.Message);
        }
    }

    public class EnumHelperTests
    {
        public enum Shade
        {
            [Description("Light grey")] Light = 1,
            Dark = 2
        }

        [Fact]
        public void DescribesEnumValues()
        {
            Assert.Equal("Light grey", EnumHelper.GetEnumValueDescription(Shade.Light));
            Assert.Equal("Dark", EnumHelper.GetEnumValueDescription(Shade.Dark));
            // An undefined value such as 7, and null, give an empty string rather than throwing.
            Assert.Equal("", EnumHelper.GetEnumValueDescription((Shade)7));
            Assert.Equal("", EnumHelper.GetEnumValueDescription(null));

            // ToList pairs each value with its description in declaration order.
            var list = EnumHelper.ToList(typeof(Shade)).Cast<KeyValuePair<Enum, string>>();
            Assert.Equal(new[] { "Light grey", "Dark" }, list.Select(p => p.Value));
            // GetAll maps integer values to descriptions, GetAllByName maps names to integers, and
            // GetAllUsingDisplayDescription maps integers to the description text.
            Assert.Equal("Dark", EnumHelper.GetAll<Shade>()[2]);
            Assert.Equal(1, EnumHelper.GetAllByName<Shade>()["Light"]);
            Assert.Equal("Light grey", EnumHelper.GetAllUsingDisplayDescription<Shade>()[1]);
            // A non-enum type argument is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => EnumHelper.GetAll<int>());
        }

        public enum Size : byte
        {
            Small = 1,
            Little = 1,
            [Description("Large")] Big = 2
        }

        [Fact]
        public void ListsEnumsWithAliasesAndOtherUnderlyingTypes()
        {
            // Small and Little share 1, so by value only two keys remain while by name all three
            // names are kept; a byte underlying type still gives integer keys.
            Assert.Equal(new[] { 1, 2 }, EnumHelper.GetAll<Size>().Keys.OrderBy(k => k));
            Assert.Equal(new[] { "Big", "Little", "Small" }, EnumHelper.GetAllByName<Size>().Keys.OrderBy(k => k));
            Assert.Equal(1, EnumHelper.GetAllByName<Size>()["Little"]);
            Assert.Equal("Large", EnumHelper.GetAllUsingDisplayDescription<Size>()[2]);
        }
    }

    public class ImageFormatDetectorTests
    {
        [Theory]
        [InlineData(new byte[] { 66, 77, 0, 0 }, "bmp")]
        [InlineData(new byte[] { 71, 73, 70, 56 }, "gif")]
        [InlineData(new byte[] { 137, 80, 78, 71 }, "png")]
        [InlineData(new byte[] { 73, 73, 42, 0 }, "tif")]
        [InlineData(new byte[] { 77, 77, 42, 0 }, "tif")]
        [InlineData(new byte[] { 255, 216, 255, 224 }, "jpg")]
        [InlineData(new byte[] { 255, 216, 255, 225 }, "jpg")]
        [InlineData(new byte[] { 1, 2, 3, 4 }, "")]
        [InlineData(new byte[] { 66, 77, 0 }, "")]
        public void KnowsTheFormatFromItsHeader(byte[] header, string extension)
        {
            // Both methods agree: an empty extension goes with a null format, for unknown bytes
            // and for a header one byte shorter than the first case.
            Assert.Equal(extension, ImageFormatDetector.GetImageFormatFileExtension(header));
            Assert.Equal(extension == "", ImageFormatDetector.GetImageFormat(header) == null);
        }
    }

    public class RandomGeneratorTests
    {
        [Fact]
        public void GivesTheDigitsAskedFor()
        {
            var random = new RandomGenerator();

            Assert.InRange(random.GetRandomInt(4), 1000u, 9999u);
            // Evenly spread: about half of the four-digit numbers are 5000 or more.
            Assert.InRange(Enumerable.Range(0, 1000).Count(_ => random.GetRandomInt(4) >= 5000), 400, 600);
            // Ten digits reach from 1000000000 up to uint.MaxValue, since no larger uint exists;
            // eleven digits throw ArgumentOutOfRangeException.
            Assert.InRange(random.GetRandomInt(10), 1000000000u, uint.MaxValue);
            Assert.Throws<ArgumentOutOfRangeException>(() => random.GetRandomInt(11));
        }
    }

    public class BenchmarkTests
    {
        [Theory]
        [InlineData(65, true, "01:05 mm:ss")]
        [InlineData(65, false, "01:05")]
        [InlineData(3602, true, "01:00:02 mm:ss")]
        [InlineData(93784, false, "01:02:03:04")]
        public void LongDurationsShowMinutesAndSeconds(int seconds, bool units, string duration)
        {
            // StartTime is set back by the given seconds, so Duration reflects that span.
            var benchmark = new Benchmark { StartTime = DateTime.Now.AddSeconds(-seconds), ShowUnits = units };

            // Past an hour an hours field is added, and past a day a days field, while the unit
            // label stays "mm:ss"; for example 93784 seconds is one day, 2 hours, 3 minutes and 4
            // seconds, giving "01:02:03:04".
            Assert.Equal(duration, benchmark.Duration);
        }

        [Fact]
        public void ShortDurationsShowMillisecondsAndAStopHolds()
        {
            var benchmark = new Benchmark();
            Thread.Sleep(20);
            // After Stop the elapsed time is frozen, so the second sleep must not change
            // DurationMilliseconds.
            benchmark.Stop();
            var stopped = benchmark.DurationMilliseconds;
            Thread.Sleep(20);

            Assert.Matches(@"^\d+ ms$", benchmark.Duration);
            Assert.Matches(@"^\d+ms$", benchmark.DurationNoSpace);
            Assert.Equal(stopped, benchmark.DurationMilliseconds);
            // A Benchmark built with false and no units reports "0".
            Assert.Equal("0", new Benchmark(false) { ShowUnits = false }.Duration);
        }
    }

    public class XElementExTests
    {
        /// <summary>
        /// The legacy attributes old and oldOn serve the fallback readers, and bad holds text that
        /// parses as no type.
        /// </summary>
        private static readonly XElement Batch = XElement.Parse(
            "<batch id='5' total='12.50' on='true' when='2025-01-02' bad='x' old='legacy' oldOn='false'>" +
            "<item n='1' amount='3.5' when='2025-02-03'/><item n='2'/></batch>");

        [Fact]
        public void ReadsAttributesWithFallbacks()
        {
            Assert.Equal("5", Batch.AttributeAsString("id"));
            Assert.Equal("none", Batch.AttributeAsString("missing", "none"));
            // The second name is read only when the first is absent, so id wins when both exist.
            Assert.Equal("legacy", Batch.AttributeAsStringBWC("name", "old"));
            Assert.Equal("5", Batch.AttributeAsStringBWC("id", "old"));
            Assert.Equal(5, Batch.AttributeAsInt("id"));
            // Unparseable text gives null, or the supplied default, rather than throwing.
            Assert.Null(Batch.AttributeAsInt("bad"));
            Assert.Equal(9, Batch.AttributeAsInt("missing", 9));
            Assert.Equal(5L, Batch.AttributeAsLong("id"));
            Assert.Equal(9L, Batch.AttributeAsLong("bad", 9L));
            Assert.True(Batch.AttributeAsBool("on", false));
            Assert.Null(Batch.AttributeAsBool("bad"));
            // The missing primary falls back to oldOn, whose false beats the default true.
            Assert.False(Batch.AttributeAsBoolBWC("missing", "oldOn", true));
            Assert.Equal(12.50m, Batch.AttributeAsDecimal("total"));
            Assert.Equal(1m, Batch.AttributeAsDecimal("bad", 1m));
            Assert.Equal(12.5, Batch.AttributeAsDouble("total"));
            Assert.Equal(2.0, Batch.AttributeAsDouble("missing", 2.0));
            Assert.Equal(new DateTime(2025, 1, 2), Batch.AttributeAsDateTime("when"));
            Assert.Null(Batch.AttributeAsDateTime("bad"));
            // ElementAsInt reads the element's own text, with 0 as the default.
            Assert.Equal(7, new XElement("n", "7").ElementAsInt(0));
        }

        [Fact]
        public void DescendantFormsReadTheFirstMatch()
        {
            // The three-argument forms read an attribute from the first descendant with that name;
            // the second item lacks amount, but only the first is consulted.
            Assert.Equal(1, Batch.AttributeAsInt("item", "n", 0));
            Assert.Equal(3.5m, Batch.AttributeAsDecimal("item", "amount"));
            // When no descendant matches, the default is returned.
            Assert.Equal(0m, Batch.AttributeAsDecimal("none", "amount", 0m));
            Assert.Equal(new DateTime(2025, 2, 3), Batch.AttributeAsDateTime("item", "when"));
            Assert.Equal("1", Batch.FirstDescendant("item").AttributeAsString("n"));
            Assert.Null(Batch.FirstDescendant("none"));
        }
    }

    public class ExceptionExTests
    {
        [Fact]
        public void DescribesExceptions()
        {
            var deep = new Exception("Save failed", new Exception("Timeout.", new Exception("Disk", new Exception("Deep", new Exception("Deeper")))));
            // Messages are joined with ". " without doubling the existing period after "Timeout",
            // and only four levels are kept, so "Deeper" is dropped.
            Assert.Equal("Save failed. Timeout. Disk. Deep", deep.DeepMessage());

            Assert.True(new Exception("Cannot open database X").DatabaseIsDown());
            // Only the outer message is inspected, so a wrapped database error does not count.
            Assert.False(new Exception("Wrapper", new Exception("Cannot open database X")).DatabaseIsDown());
            // Matching ignores case, as "DEADLOCKED" and "Duplicate Key" show.
            Assert.True(new Exception("Transaction was DEADLOCKED").DatabaseIsBusy());
            Assert.False(new Exception("disk full").DatabaseIsBusy());
            Assert.True(new Exception("Violation: Duplicate Key").IsDuplicateKey());
            Assert.True(new Exception("conflicted with the FOREIGN KEY").IsForeignKey());

            var ex = new Exception("x");
            ex.AddUserMessage("Try again.");
            ex.AddUserMessage("Call support.");
            // Each added user message is appended after a space under one Data key.
            Assert.Equal("Try again. Call support.", ex.Data[ExceptionEx.ExceptionDataUserMessageKey]);
        }
    }

    public class ConversionTests
    {
        public class Row
        {
            [Description("Batch number")] public int Batch { get; set; } = 17;
            [ExcludeProperty] public string Hidden { get; set; }
        }

        [Fact]
        public void ConvertsSmallValues()
        {
            Assert.Equal("Yes", ((bool?)true).ToYesNo());
            Assert.Equal("n/a", ((bool?)null).ToYesNo("n/a"));
            Assert.Equal("False", ((bool?)false).ToTrueFalse());
            Assert.False(((bool?)null).IsTrue());
            // Boolean3.Empty becomes null and Boolean3.True becomes true.
            Assert.Null(BoolEx.ConvertFromBoolean3(Boolean3.Empty));
            Assert.True(BoolEx.ConvertFromBoolean3(Boolean3.True));

            // Without the currency flag the amount has two decimals and no symbol; the null case
            // returns the given text.
            Assert.Equal("12.50", ((decimal?)12.5m).ToMoney());
            Assert.Equal("-", ((decimal?)null).ToMoney("-"));
            var culture = CultureInfo.CurrentCulture;
            // The currency form uses the current culture, so en-US is pinned here and restored in
            // finally.
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try { Assert.Equal("$1,234.50", ((decimal?)1234.5m).ToMoney("", true)); }
            finally { CultureInfo.CurrentCulture = culture; }

            var counts = new Dictionary<string, int> { ["a"] = 1 };
            Assert.Equal(1, counts.GetValue("a"));
            Assert.Equal(-1, counts.GetValue("b", -1));

            // GetFilteredProperties skips ExcludeProperty properties; GetPropertyDescription falls
            // back to the property name when no Description is set.
            Assert.Equal(new[] { "Batch" }, typeof(Row).GetFilteredProperties().Select(p => p.Name));
            Assert.Equal("Batch number", typeof(Row).GetPropertyDescription("Batch"));
            Assert.Equal("Hidden", typeof(Row).GetPropertyDescription("Hidden"));
            Assert.Equal(17, TypeExtensions.GetPropertyValue(new Row(), "Batch"));
            // An unknown property name gives null.
            Assert.Null(TypeExtensions.GetPropertyValue(new Row(), "None"));

            // The two characters are padded with zero bytes to length 4, and reading back stops at
            // the first zero, giving "AB" again.
            var bytes = axConvert.StrToByteArray("AB", 4);
            Assert.Equal(new byte[] { 65, 66, 0, 0 }, bytes);
            Assert.Equal("AB", axConvert.ByteArrayToString(ref bytes));
            // Each byte is reinterpreted as signed, so 200 becomes 200 - 256 = -56.
            Assert.Equal(new sbyte[] { -56, 1 }, axConvert.ToSByteArray(new byte[] { 200, 1 }));

            // Bits are numbered from zero: 5 is binary 101, so bit 2 is set and bit 1 is clear.
            Assert.True(Bits.IsBitSet(5, 2));
            Assert.False(Bits.IsBitSet(5, 1));
            // One billion seconds after the Unix epoch gives 1000000000.
            Assert.Equal(1000000000u, axDateTimeHelper.ConvertToTime_t(new DateTime(2001, 9, 9, 1, 46, 40)));
        }
    }

    public class StringExTests
    {
        [Fact]
        public void ParsesText()
        {
            Assert.Equal(42, "42".ToInteger());
            // Text that is not a number gives 0 by default, while EIntNull.NegOne turns empty text
            // into -1.
            Assert.Equal(0, "x".ToInteger());
            Assert.Equal(-1, "".ToInteger(StringEx.EIntNull.NegOne));
            Assert.Null("x".ToIntegerOrNull());
            Assert.Equal(9000000000L, "9000000000".ToLong());
            Assert.Null("".ToLongOrNull());
            // ToDecimal returns 0 for non-numeric text but null for empty text.
            Assert.Equal(0m, "x".ToDecimal());
            Assert.Null("".ToDecimal());
            Assert.True("".ToBool(true));
            // The default applies only to empty text; "yes" is not read as true.
            Assert.False("yes".ToBool(true));
            Assert.True("True".ToBoolOrNull());
            // With true, eight-digit year-month-day text is parsed, and empty text gives
            // DateTime.MinValue.
            Assert.Equal(new DateTime(2025, 10, 26), "20251026".ToDateTime(true));
            Assert.Equal(DateTime.MinValue, "".ToDateTime(true));
            // Unparseable text throws here; null is not returned for it.
            Assert.Throws<Exception>(() => "not a date".ToDateTimeOrNull());
        }

        [Fact]
        public void TrimsPadsAndCuts()
        {
            // The value is trimmed before padding, so " 42 " becomes "42" and then "0042".
            Assert.Equal("0042", " 42 ".TrimAndPadLeft(4, '0'));
            // Listed characters become spaces and the result is padded on the right to length 4.
            Assert.Equal("a b ", "a\tb".StripAndPad(new[] { '\t' }, 4));
            // A run of whitespace collapses to a single space.
            Assert.Equal("a b", "a\t\t\nb".Strip());
            // A trailing ".0" is dropped.
            Assert.Equal("1.2.3", "1.2.3.0".TrimVersion());
            Assert.Equal("file", "file.bak".TrimEnd(".bak"));
            Assert.Equal("abc", "abcdef".TruncateRight(3));
            // TruncateLeft keeps the last three characters, and TruncateRight the first three.
            Assert.Equal("def", "abcdef".TruncateLeft(3));
            Assert.Equal("ab", "abcdef".Left(2));
            Assert.Equal("ef", "abcdef".Right(2));
            Assert.Equal("12", "a1b2".RemoveNonNumerics());
            Assert.Equal("7", "007".TrimLeadingZeroes());
            Assert.Equal("first.last", @"CORP\first.last".RemoveDomain());
            Assert.True("000".IsAllZeros());
        }

        [Fact]
        public void CleansMicrText()
        {
            // D becomes a dash while A, C and slashes are dropped, so "/A1001D25C/" becomes
            // "1001-25"; passing false keeps the slash and only trims.
            Assert.Equal("1001-25", "/A1001D25C/".MicrSlashesAndDashes());
            Assert.Equal("/1001", " /1001 ".MicrSlashesAndDashes(false));
            Assert.Equal("*021000021*", "B021000021CA".MicrSlashesAndDashes(true, true));
            // B becomes '*', D becomes '-' and the slashes are removed.
            Assert.Equal("*021000021-", "/B021000021D/".ReplaceRoutingNumberCharacters());
        }

        [Fact]
        public void KnowsFileExtensions()
        {
            // The leading dot is optional and case is ignored.
            Assert.True(".TIFF".IsTiffExtension());
            Assert.True("jpeg".IsJpgExtension());
            Assert.True("PDF".IsPdfExtension());
            Assert.True("tif".IsImageExtensionMatch(".tiff"));
            // "MIXED" accepts any image extension, and an empty value accepts none.
            Assert.True("png".IsImageExtensionMatch("MIXED"));
            Assert.False("txt".IsImageExtensionMatch(""));
            Assert.Equal("scan.jpg", "scan.bmp".ChangeToExtension("jpg"));
            // A .bmp name gets the new extension while a .tif name is kept as it is.
            Assert.Equal("scan.tif", "scan.tif".ChangeToExtension("jpg"));
        }

        [Fact]
        public void FillsDatesAndFolders()
        {
            var now = DateTime.Now;
            // %YYYY and %MM are replaced from the current time, so the expected value is built
            // from DateTime.Now.
            Assert.Equal($"in/{now:yyyy}-{now:MM}", "in/%YYYY-%MM".ReplaceDateTimeTokens());
            Assert.Equal("x_20251026_143005", "x_YYYYMMDD_HHMMSS".FormatWithDate(new DateTime(2025, 10, 26, 14, 30, 5)));
            // The first non-empty folder wins, doubled backslashes after the leading pair collapse
            // to one, and {CODE} takes the given code; with both folders null the result is null.
            Assert.Equal(@"\\srv\in\B7", StringEx.FolderOverride(@"\\srv\\in\\{CODE}", @"C:\other", "B7"));
            Assert.Equal(@"C:\other\B7", StringEx.FolderOverride("", @"C:\other\\{CODE}", "B7"));
            Assert.Null(StringEx.FolderOverride(null, null, "B7"));
        }

        [Fact]
        public void EscapesCsvValues()
        {
            // first starts a row without a leading comma and last ends it with a newline.
            var sb = new StringBuilder();
            "plain".AppendEscapedValue(sb, first: true);
            "a,b".AppendEscapedValue(sb);
            @"c:\in".AppendEscapedValue(sb, last: true);
            "say \"hi\", bye".AppendEscapedValue(sb, first: true);
            @"c:\in,out".AppendEscapedValue(sb, last: true);

            // Values holding a comma or a backslash are quoted, and embedded quotes are doubled.
            Assert.Equal("plain,\"a,b\",\"c:\\in\"" + Environment.NewLine
                + "\"say \"\"hi\"\", bye\",\"c:\\in,out\"" + Environment.NewLine, sb.ToString());
        }
    }

    public class DateTimeExTests
    {
        [Fact]
        public void GivesDayBounds()
        {
            var noon = new DateTime(2025, 3, 10, 12, 0, 0);
            Assert.Equal(new DateTime(2025, 3, 10), noon.AtMidnight());
            Assert.Equal(new DateTime(2025, 3, 10, 23, 59, 59, 999), noon.AtEndOfDay());
            // AtEndOfMonth gives midnight of the month's last day, not its last millisecond.
            Assert.Equal(new DateTime(2025, 3, 31), noon.AtEndOfMonth());

            var plusTwo = TimeZoneInfo.CreateCustomTimeZone("PlusTwo", TimeSpan.FromHours(2), "PlusTwo", "PlusTwo");
            var lateUtc = new DateTime(2025, 3, 10, 22, 30, 0, DateTimeKind.Utc);
            // 22:30 UTC is 00:30 of the next local day at UTC+2, so that local day starts at 22:00
            // UTC and ends at 21:59:59.999 UTC a day later.
            Assert.Equal(new DateTime(2025, 3, 10, 22, 0, 0), lateUtc.AtStartOfDay(plusTwo));
            Assert.Equal(new DateTime(2025, 3, 11, 21, 59, 59, 999), lateUtc.AtEndOfDay(plusTwo));
        }

        [Fact]
        public void SetsFromPackedNumbers()
        {
            // Packed year-month-day and hour-minute-second numbers replace the whole value; a
            // month of 13 falls back to the fixed value the test expects.
            Assert.Equal(new DateTime(2025, 10, 26, 14, 30, 5), DateTime.Now.Set(20251026, 143005));
            Assert.Equal(new DateTime(2000, 1, 1), DateTime.Now.Set(20251326, 0));
            Assert.Equal(new DateTime(2025, 10, 26, 9, 5, 0), new DateTime(2025, 10, 26).SetTime(90500));
            // An hour of 25 leaves the time at midnight.
            Assert.Equal(new DateTime(2025, 10, 26), new DateTime(2025, 10, 26).SetTime(250000));
        }

        [Theory]
        [InlineData("2025-10-24", 1, "2025-10-27")]
        [InlineData("2025-10-24", 2, "2025-10-28")]
        [InlineData("2025-10-25", 1, "2025-10-27")]
        [InlineData("2025-10-27", -1, "2025-10-24")]
        [InlineData("2014-10-24", 1, "2014-10-24")]
        public void AddsBusinessDaysOverWeekends(string from, int days, string to)
        {
            // From a Friday, one business day is the Monday and two the Tuesday; a Saturday plus
            // one is also the Monday, and a Monday minus one is the Friday; the final case expects
            // the input unchanged.
            Assert.Equal(DateTime.Parse(to, CultureInfo.InvariantCulture), DateTime.Parse(from, CultureInfo.InvariantCulture).AddBusinessDays(days));
        }

        [Fact]
        public void RunsOnceInsideItsWindow()
        {
            DateTime? last = null;
            // The first call inside the window returns true and stores the run time in last, so an
            // immediate second call returns false.
            Assert.True(DateTime.Now.IsTimeToRun(ref last, 120));
            Assert.NotNull(last);
            Assert.False(DateTime.Now.IsTimeToRun(ref last, 120));

            DateTime? never = null;
            // A time two hours back with a 60 window returns false and leaves the reference null.
            Assert.False(DateTime.Now.AddHours(-2).IsTimeToRun(ref never, 60));
            Assert.Null(never);
        }

        [Fact]
        public void WritesTextForms()
        {
            DateTime? when = new DateTime(2025, 10, 26, 14, 30, 5);
            Assert.Equal("20251026", when.Value.ToYYYYMMDD());
            Assert.Equal(20251026L, when.YYYYMMDD());
            Assert.Equal("na", ((DateTime?)null).ToYYYYMMDD("na"));
            Assert.Equal("10/26/2025", when.ToMMDDYYYY("na"));
            Assert.Equal("10/26/25 14:30:05", when.ToMMDDYY_HHMMSS_ForDisplay());
            Assert.Equal("20251026_143005", when.Value.ToyyyyMMdd_HHmmss());
            // d{xx} adds the ordinal suffix to the day, giving "26th".
            Assert.Equal("26th October", when.Value.ToStringEx("d{xx} MMMM"));
        }

        [Fact]
        public void GivesCalendarRanges()
        {
            Assert.Equal(DateTime.Today.AddDays(-3), DateTimeEx.CalendarStartDate(3));
            // The end is one millisecond before the start of the day two days back; a count of 30
            // gives today as the start.
            Assert.Equal(DateTime.Today.AddDays(-2).AddMilliseconds(-1), DateTimeEx.CalendarEndDate(3));
            Assert.Equal(DateTime.Today, DateTimeEx.CalendarStartDate(30));
        }
    }
}
