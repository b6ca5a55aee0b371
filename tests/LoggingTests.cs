/*
 * Tests the logging helpers through what they visibly produce: console lines captured by swapping
 * Console.Out, event log entries counted before and after each call, and files written under the
 * TestBase folder. Each axLogging test is a theory run once for the type in MelsaRia.Tools and
 * once for the type in MelsaRia.Internal, so both must behave alike.
 */
using System.Text.RegularExpressions;
using MelsaRia.Tools;
using Xunit;

namespace MelsaRia.Tests
{
    public class AxLoggingTests : TestBase
    {
        /// <summary>
        /// Calls one of the two axLogging copies by name, and returns what it wrote to the console.
        /// </summary>
        private static string[] Call(Type copy, string method, params object[] args)
        {
            // The real writer is restored in finally, so a call that throws cannot leave the
            // console redirected for later tests.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The overload is chosen from the runtime types of the arguments, so callers must
                // pass values of the exact parameter types, such as an EventLogEntryType.
                copy.GetMethod(method, args.Select(a => a.GetType()).ToArray()).Invoke(null, args);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        }

        [Theory]
        [InlineData(typeof(MelsaRia.Tools.axLogging))]
        [InlineData(typeof(MelsaRia.Internal.axLogging))]
        public void ConsoleLinesAreTimestampedSanitisedAndSplitBySection(Type copy)
        {
            var lines = Call(copy, "LogToConsole", "Job: 5\t\t Status: OK \u001b[31m done\r\nplain line");

            Assert.Equal(3, lines.Length);
            Assert.All(lines, l => Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d - ", l));
            // Substring(22) strips the "yyyy-MM-dd HH:mm:ss - " prefix (19 + 3 characters). The
            // run of tabs collapses, the escape character is dropped leaving "[31m", the line
            // break splits, and "Status:" starts a new line.
            Assert.Equal(new[] { "Job: 5", "Status: OK [31m done", "plain line" }, lines.Select(l => l.Substring(22)));
            var tagged = Call(copy, "LogToConsole", "ERROR Import failed, Job: 5 Status: OK");
            // "Job:" and "Status:" each start a new line, while the leading tagged text stays on
            // the first.
            Assert.Equal(new[] { "ERROR Import failed,", "Job: 5", "Status: OK" }, tagged.Select(l => l.Substring(22)));
        }

        [Theory]
        [InlineData(typeof(MelsaRia.Tools.axLogging))]
        [InlineData(typeof(MelsaRia.Internal.axLogging))]
        public void AnEventLogEntryIsOneLine(Type copy)
        {
            var before = EventLogEntries().Count;

            Call(copy, "WriteToEventLog", "first\r\nsecond\nthird", System.Diagnostics.EventLogEntryType.Warning);

            var entry = Assert.Single(EventLogEntries().Skip(before));
            // Warning has the value 2 in EventLogEntryType; CRLF and LF each become a single space
            // in the one-line entry.
            Assert.Contains("EntryType: 2", entry);
            Assert.EndsWith("first second third", entry.TrimEnd());
        }

        [Theory]
        [InlineData(typeof(MelsaRia.Tools.axLogging))]
        [InlineData(typeof(MelsaRia.Internal.axLogging))]
        public void ATechyMessageIsAnInformationEntry(Type copy)
        {
            var before = EventLogEntries().Count;

            Call(copy, "LogTechyMessage", "loaded 3 licences");

            var entry = Assert.Single(EventLogEntries().Skip(before));
            // A techy message becomes an Information entry (value 4) that ends with the unchanged
            // text.
            Assert.Contains("EntryType: 4", entry);
            Assert.EndsWith("loaded 3 licences", entry.TrimEnd());
        }

        [Theory]
        [InlineData(typeof(MelsaRia.Tools.axLogging))]
        [InlineData(typeof(MelsaRia.Internal.axLogging))]
        public void BlankErrorAndInformationMessagesAreDropped(Type copy)
        {
            var before = EventLogEntries().Count;

            // Text that is only whitespace or line breaks yields no console line and no event log
            // entry.
            Assert.Empty(Call(copy, "LogErrorMessage", " \t "));
            Assert.Empty(Call(copy, "LogInformationMessage", "\r\n"));

            Assert.Equal(before, EventLogEntries().Count);
        }
    }

    public class FileLoggerTests : TestBase
    {
        [Fact]
        public void AnEntryIsOneLineInTheDaysFile()
        {
            new FileLogger(Folder, "Import").LogErrorMessage("bad, input\nhere", "at step\r\n3");

            var line = Assert.Single(File.ReadAllLines(LogFile));
            var columns = Regex.Split(line, ", ");
            // The comma inside the message is removed, so splitting on ", " gives exactly 8
            // columns.
            Assert.Equal(8, columns.Length);
            Assert.Equal("Import", columns[1].Trim());
            Assert.Equal("ERROR", columns[2].Trim());
            Assert.Equal("bad input here", columns[5]);
            // Here CR and LF each become a space, which leaves two spaces between "step" and "3".
            Assert.Equal("at step  3", columns[7]);
        }

        [Fact]
        public void AnEmptyMessageWritesNothing()
        {
            new FileLogger(Folder).LogInformationMessage("");

            // An empty message must not even create the day's file.
            Assert.False(File.Exists(LogFile));
        }

        [Fact]
        public void AUserMessageOnTheExceptionStandsInFront()
        {
            var ex = new InvalidOperationException("write refused");
            ex.Data[FileLogger.ExceptionDataUserMessageKey] = "Disk full";

            new FileLogger(Folder).LogErrorMessage(ex, "Save failed");

            // The user message stored under ExceptionDataUserMessageKey comes first, followed by
            // the context and then the exception message.
            Assert.Contains(", Disk full. Save failed write refused .,", Assert.Single(File.ReadAllLines(LogFile)));
        }
    }

    public class MonitorLoggerTests : TestBase
    {
        [Fact]
        public void EachMessageIsAFileWithItsBenchmark()
        {
            var logger = new MonitorLogger { LogFolder = Folder, Subject = "Import" };

            logger.LogInformationMessage("started");
            logger.StartBenchmark();
            logger.LogErrorMessage("failed");

            // Each message becomes its own numbered file. After the first write, Subject reads
            // "MelsaRia", so the benchmarked error lands in MelsaRia-2 with a number after "|".
            Assert.Equal("BELTALIA: started", File.ReadAllText(Path.Combine(Folder, "Import-1.beltalia")));
            var second = File.ReadAllText(Path.Combine(Folder, "MelsaRia-2.beltalia"));
            Assert.Matches(@"^ERROR BELTALIA: failed\|[0-9.E-]+$", second);
            Assert.Equal("MelsaRia", logger.Subject);

            new MonitorLogger { LogFolder = Folder, Subject = "Import" }.LogInformationMessage("restarted");
            Assert.Equal("BELTALIA: started", File.ReadAllText(Path.Combine(Folder, "Import-1.beltalia")));
            // A new logger on the same folder continues the numbering instead of overwriting
            // Import-1.
            Assert.Equal("BELTALIA: restarted", File.ReadAllText(Path.Combine(Folder, "Import-2.beltalia")));
        }

        [Fact]
        public void AFolderThatCannotBeWrittenThrows()
        {
            var file = Path.Combine(Folder, "a file");
            File.WriteAllText(file, "");
            // LogFolder points at a file, so the write must fail with an Exception mentioning
            // LOGGING ERROR.
            var logger = new MonitorLogger { LogFolder = file };

            var ex = Assert.Throws<Exception>(() => logger.LogWarningMessage("lost"));
            Assert.Contains("LOGGING ERROR", ex.Message);
        }
    }
}
