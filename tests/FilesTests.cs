/*
 * xUnit tests for the MelsaRia.Tools helpers. They cover file moves, copies, deletes and waits in
 * axFile, dated and unique folder names, free-space checks, running console programs through a
 * helper executable, typed app-setting reads, the device id, SQL parameter builders and data
 * reader extensions. Classes derived from TestBase work in its Folder, which holds their scratch
 * files. Many asserts use Assert.Throws<Exception>, which in xUnit passes only for that exact
 * type, not for a subclass.
 */
using System.Data;
using System.Diagnostics;
using MelsaRia.Tools;
using MelsaRia.Tools.Extensions;
using Xunit;

namespace MelsaRia.Tests
{
    public class AxFileTests : TestBase
    {
        /// <summary>
        /// Creates any missing parent folders first, so names such as "from/1.txt" work. It returns
        /// the full path of the written file.
        /// </summary>
        private string NewFile(string name, string text = "data")
        {
            var file = Path.Combine(Folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, text);
            return file;
        }

        [Fact]
        public void TransfersFiles()
        {
            var target = Path.Combine(Folder, "target");
            Directory.CreateDirectory(target);

            var moved = axFile.MoveFileUsingTemp(NewFile("a.txt", "first"), target);
            Assert.Equal(Path.Combine(target, "a.txt"), moved);
            Assert.False(File.Exists(Path.Combine(Folder, "a.txt")));
            // The second a.txt cannot replace the one already in target, so this move must throw
            // an IOException. The next line relies on the source being left behind in Folder as
            // a.txt.tmp.
            Assert.ThrowsAny<IOException>(() => axFile.MoveFileUsingTemp(NewFile("a.txt", "second"), target));
            // With the flag set, the leftover a.txt.tmp moves into target under its own .tmp name,
            // still holding "second".
            axFile.MoveFileUsingTemp(Path.Combine(Folder, "a.txt.tmp"), target, true);
            Assert.Equal("second", File.ReadAllText(Path.Combine(target, "a.txt.tmp")));
            // Moving a file into the folder it is already in returns the same path and leaves its
            // content ("first") intact.
            Assert.Equal(Path.Combine(target, "a.txt"), axFile.MoveFileUsingTemp(Path.Combine(target, "a.txt"), target, true));
            Assert.Equal("first", File.ReadAllText(Path.Combine(target, "a.txt")));

            Assert.Equal(Path.Combine(target, "b.txt"), axFile.CopyFileWithRetry(NewFile("b.txt"), target, 1, 10));
            // CopyWithRetry takes a full destination path, whereas CopyFileWithRetry above takes a
            // folder. Both keep the source file, as the next line checks.
            Assert.Equal("data", File.ReadAllText(axFile.CopyWithRetry(NewFile("c.txt"), Path.Combine(target, "c2.txt"), 1, 10)));
            Assert.True(File.Exists(Path.Combine(Folder, "c.txt")));

            Assert.Equal(Path.Combine(target, "d.txt"), axFile.MoveFile(NewFile("d.txt"), target, 10, 5));
            Assert.False(File.Exists(Path.Combine(Folder, "d.txt")));
            // A missing source gives a plain Exception whose message names the step that failed.
            var missing = Assert.Throws<Exception>(() => axFile.MoveFile(Path.Combine(Folder, "none.txt"), target, 10, 5));
            Assert.Equal("Error moving file in the Before Copy step", missing.Message);
        }

        [Fact]
        public void MovesAWholeFolder()
        {
            NewFile("from/1.txt");
            NewFile("from/2.txt");
            var to = Path.Combine(Folder, "to");
            Directory.CreateDirectory(to);

            Assert.Equal(2, axFile.MoveFiles(Path.Combine(Folder, "from"), to, 10, 5));

            // The source folder itself must still exist after the move, or Directory.GetFiles
            // would throw DirectoryNotFoundException.
            Assert.Empty(Directory.GetFiles(Path.Combine(Folder, "from")));
            Assert.Equal(2, Directory.GetFiles(to).Length);
        }

        [Fact]
        public void DeletesReadsAndWrites()
        {
            // An empty path throws by default. Passing false for the second argument turns that
            // failure into a false result instead.
            Assert.Throws<Exception>(() => axFile.DeleteFile(""));
            Assert.False(axFile.DeleteFile("", false));
            Assert.True(axFile.DeleteFile(NewFile("gone.txt")));

            var file = Path.Combine(Folder, "text.txt");
            axFile.WriteAllTextWithRetry(file, "line one");
            Assert.Equal("line one", axFile.ReadAllTextWithRetry(file));
            // The using closes the reader, so the file is not left open afterwards.
            using (var reader = axFile.GetStreamReader(file))
                Assert.Equal("line one", reader.ReadLine());
        }

        [Fact]
        public void WaitsOnlyForAClosedFile()
        {
            var file = NewFile("busy.txt");
            Assert.True(axFile.PauseUntilFileComplete(file, 10, 2));
            Assert.True(axFile.IsAccessible(file, out var none));
            Assert.Equal("", none);

            // FileShare.None holds an exclusive lock for the whole block, so every check inside it
            // sees the file as busy.
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                Assert.False(axFile.PauseUntilFileComplete(file, 10, 2, false));
                // The same wait without the false flag throws, and its message carries the same
                // "Error waiting for file" start that IsAccessible returns below.
                Assert.StartsWith("Error waiting for file", Assert.Throws<Exception>(() => axFile.PauseUntilFileComplete(file, 10, 2)).Message);
                Assert.False(axFile.IsAccessible(file, out var message));
                Assert.StartsWith("Error waiting for file", message);
            }
        }

        [Fact]
        public void NamesFilesAndPaths()
        {
            NewFile("scan.TIF");
            NewFile("scan.jpg");
            NewFile("notes.txt");
            // Extensions match regardless of case and with or without the leading dot: ".tif"
            // finds scan.TIF, "jpg" finds scan.jpg, and notes.txt is left out.
            var found = axFile.FindFilesWithExtensions(Folder, new List<string> { ".tif", "jpg" });
            // Ordinal order puts "scan.TIF" first because 'T' (0x54) sorts before 'j' (0x6A). This
            // makes the expected array independent of the order in which files are listed.
            Assert.Equal(new[] { "scan.TIF", "scan.jpg" }, found.Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));

            // The trailing "/" is dropped and the whole path is upper-cased invariantly.
            Assert.Equal(Folder.ToUpperInvariant(), axFile.NormalizePath(Folder + "/"));
            Assert.True(axFile.SafeFolderCreate(Path.Combine(Folder, "x", "y")));
            Assert.Equal(Path.Combine(Folder, "scan_2.jpg"), axFile.AddSuffixBeforeExtension(Path.Combine(Folder, "scan.jpg"), "_2"));
            // A bare file name with no folder part is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => axFile.AddSuffixBeforeExtension("scan.jpg", "_2"));
            Assert.Equal(Path.Combine(Folder, "free.jpg"), axFile.NewFilenameIfExists(Path.Combine(Folder, "free.jpg")));
            // Because scan.jpg exists, the new name gets an underscore and seven digits before the
            // extension. free.jpg above does not exist, so it came back unchanged.
            Assert.Matches(@"scan_\d{7}\.jpg$", axFile.NewFilenameIfExists(Path.Combine(Folder, "scan.jpg")));
            Assert.True(axFile.IsFile(Path.Combine(Folder, "scan.jpg")));
            Assert.False(axFile.IsFile(Folder));
        }

        [Theory]
        [InlineData("batch_2025_10_26.x9", true)]
        [InlineData("batch-2025-10-26.x9", true)]
        [InlineData("batch20251026.x9", true)]
        [InlineData("batch10262025.x9", true)]
        [InlineData("batch_10_26_2025.x9", true)]
        [InlineData("batch-10-26-2025.x9", true)]
        [InlineData("batch_2025_10_27.x9", false)]
        [InlineData("batch.x9", false)]
        public void FindsTheDateInAFilename(string filename, bool contains)
        {
            // The date is 26 October 2025. Year-first and month-first layouts match with "_", "-"
            // or no separator. The time of day, 15:00, does not have to appear in the name, and a
            // name holding the 27th does not match.
            Assert.Equal(contains, axFile.FilenameContainsDate(filename, new DateTime(2025, 10, 26, 15, 0, 0)));
        }
    }

    public class FolderTests : TestBase
    {
        [Fact]
        public void MakesDatedAndUniqueFolders()
        {
            var zone = TimeZoneInfo.Utc;
            // The folder is named yyyy-MM-dd for today in the given zone, so the check uses UTC on
            // both sides.
            var today = Tools.Folder.CreateFolderForToday(Folder, zone);
            Assert.Equal(Path.Combine(Folder, DateTime.UtcNow.ToString("yyyy-MM-dd")), today);
            Assert.True(Directory.Exists(today));

            Assert.Equal("new", Tools.Folder.GetUniqueFoldername(Folder, "new", zone));
            Directory.CreateDirectory(Path.Combine(Folder, "new"));
            var unique = Tools.Folder.GetUniqueFoldername(Folder, "new", zone);
            Assert.Matches(@"^new_\d{6}$", unique);
            Assert.False(Directory.Exists(Path.Combine(Folder, unique)));
            // With 0 as the last argument, the taken name "new" comes back unchanged. The task
            // with a 10-second wait makes a call that never returns fail the test rather than hang
            // it.
            var none = Task.Run(() => Tools.Folder.GetUniqueFoldername(Folder, "new", zone, 0));
            Assert.True(none.Wait(10000));
            Assert.Equal("new", none.Result);
        }

        [Theory]
        [InlineData("/data/in/today/scan.tif", "/data")]
        [InlineData("/scan.tif", "/")]
        [InlineData("in/today/scan.tif", "in")]
        public void FindsTheTopLevelFolder(string path, string top)
        {
            // Absolute paths keep their leading "/", so a file at the root gives "/", while a
            // relative path gives its first segment, "in".
            Assert.Equal(top, Tools.Folder.GetTopLevelFolder(path));
        }
    }

    public class DiskDriveTests : TestBase
    {
        [Fact]
        public void EvaluatesFreeSpace()
        {
            // A threshold of 1 is met by any folder with space left, so the check passes and asks
            // for no notification.
            var good = DiskDrive.EvaluateFreeSpace(Folder, 1);
            Assert.True(good.Passed);
            Assert.False(good.Notify);
            Assert.Contains("disk space is good", good.Message);

            // long.MaxValue can never be met, so this always reports low space and asks for a
            // notification.
            var low = DiskDrive.EvaluateFreeSpace(Folder, long.MaxValue);
            Assert.False(low.Passed);
            Assert.True(low.Notify);
            Assert.Contains("is low on disk space", low.Message);

            // An empty folder name counts as passed, with a message saying so, rather than as a
            // failure.
            var unset = DiskDrive.EvaluateFreeSpace("");
            Assert.True(unset.Passed);
            Assert.Equal("Folder name not set for evaluating free space", unset.Message);
        }
    }

    public class HelperProgramTests : TestBase
    {
        /// <summary>
        /// Copies the helper program into this test's folder and runs it there, so that its
        /// config file is its own.
        /// </summary>
        private Dictionary<string, string> RunHelper(string args)
        {
            // Each file is copied only if it is not already there, so later RunHelper calls in the
            // same test reuse the same copies and the same config file.
            var bin = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var file in new[] { "MelsaRia.Tests.Helper.exe", "MelsaRia.Tools.dll", "MelsaRia.Internal.dll", "DeviceId.dll" })
                if (!File.Exists(Path.Combine(Folder, file)))
                    File.Copy(Path.Combine(bin, file), Path.Combine(Folder, file));
            var result = new Process().ExecuteConsoleAppCoPilot1(Path.Combine(Folder, "MelsaRia.Tests.Helper.exe"), args);
            Assert.Equal(ProcessEx.EResultCode.Success, result.ResultCode);
            // Output lines of the form key=value become dictionary entries, split at the first
            // '='. Trim removes the '\r' left by splitting on '\n' alone. A key that appeared
            // twice would make ToDictionary throw.
            return result.Message.Split('\n').Where(l => l.Contains("="))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1).Trim());
        }

        [Fact]
        public void SavesAnAppSettingForTheNextStart()
        {
            // Each run reports the value as it was before its change: default, then 25, then 30.
            // The fourth run sees the 40 written by "setting", so both commands persist the value
            // for the next start.
            Assert.Equal("default", RunHelper("config BatchSize 25")["before"]);
            Assert.Equal("25", RunHelper("config BatchSize 30")["before"]);
            Assert.Equal("30", RunHelper("setting BatchSize 40")["before"]);
            Assert.Equal("40", RunHelper("config BatchSize 40")["before"]);
        }

        [Fact]
        public void KeepsValuesInTheUsersAppKey()
        {
            var read = RunHelper("registry");

            Assert.Equal("True", read["open"]);
            Assert.Equal("True", read["set"]);
            Assert.Equal("/data/in", read["folder"]);
            Assert.Equal("none", read["missing"]);
            Assert.Equal("dflt", read["default"]);
            Assert.Equal("True", read["enabled"]);
            Assert.Equal("Enabled,Folder", read["values"]);
            Assert.Equal("True,True", read["deleted"]);
            Assert.Equal("none", read["after"]);
            Assert.Equal("True", read["sub"]);
            // The subkey name is lower-cased before comparing, so its letter case does not matter.
            Assert.Equal("jobs", read["subkeys"].ToLowerInvariant());
            Assert.Equal("True", read["deletekey"]);
        }

        [Fact]
        public void RunsConsolePrograms()
        {
            // This run only serves to copy the helper and its DLLs into Folder, which the calls
            // below need.
            RunHelper("exit 0");
            var helper = Path.Combine(Folder, "MelsaRia.Tests.Helper.exe");

            var success = new Process().ExecuteConsoleApp(Folder, "MelsaRia.Tests.Helper.exe", "exit 0");
            Assert.Equal(ProcessEx.EResultCode.Success, success.ResultCode);
            Assert.Equal(0, success.ExeExitCode);

            var failure = new Process().ExecuteConsoleApp(helper, "exit 3");
            Assert.Equal(ProcessEx.EResultCode.Failure, failure.ResultCode);
            Assert.Equal(3, failure.ExeExitCode);

            var copilot = new Process().ExecuteConsoleAppCoPilot1(helper, "exit 4");
            Assert.Equal(ProcessEx.EResultCode.Failure, copilot.ResultCode);
            Assert.Equal("exiting with 4", copilot.Message.Trim());
            // 200000 characters on stderr could block a child whose output pipe is not being
            // drained. The 30-second wait makes such a hang fail the test, and the length check
            // shows that all the output was captured.
            var loud = Task.Run(() => new Process().ExecuteConsoleAppCoPilot1(helper, "stderr 200000"));
            Assert.True(loud.Wait(30000));
            Assert.Equal(200000, loud.Result.Message.Length);

            // A program that does not exist gives Internal, not Failure.
            Assert.Equal(ProcessEx.EResultCode.Internal, new Process().ExecuteConsoleApp(Path.Combine(Folder, "none.exe"), "").ResultCode);
            Assert.True(ProcessEx.ProcessExists(Process.GetCurrentProcess().ProcessName));
            // A fresh GUID in "N" format makes a process name that cannot be running.
            Assert.False(ProcessEx.ProcessExists("no-such-process-" + Guid.NewGuid().ToString("N")));
        }
    }

    public class AxConfigTests
    {
        [Fact]
        public void TypedReadsFallBackToTheirDefaults()
        {
            // No TestBase here: these reads come from the test project's own app settings, where
            // BatchSize is "25" and DistributedEnabled is true.
            Assert.Equal("25", axConfig.GetConfigValue("BatchSize"));
            Assert.Equal("", axConfig.GetConfigValue("Missing"));
            Assert.Equal("none", axConfig.GetConfigValue("Missing", "none"));
            Assert.Equal(25, axConfig.GetConfigValueAsInt("BatchSize", -1));
            // "NotANumber" does not parse as an int, so the given default -1 comes back. The bool
            // and DateTime reads below likewise return their defaults.
            Assert.Equal(-1, axConfig.GetConfigValueAsInt("NotANumber", -1));
            Assert.Equal(25m, axConfig.GetConfigValueAsDecimal("BatchSize", 0m));
            Assert.True(axConfig.GetConfigValueAsBool("DistributedEnabled", false));
            Assert.True(axConfig.GetConfigValueAsBool("NotANumber", true));
            Assert.Equal(new DateTime(2025, 1, 2), axConfig.GetConfigValueAsDateTime("NotANumber", new DateTime(2025, 1, 2)));
        }
    }

    public class MachineInfoTests
    {
        [Fact]
        public void TheDeviceIdIsStable()
        {
            // Two calls in one process must give the same non-empty id.
            var id = MachineInfo.GetUniqueDeviceId();

            Assert.False(string.IsNullOrWhiteSpace(id));
            Assert.Equal(id, MachineInfo.GetUniqueDeviceId());
        }
    }

    public class SqlParameterExTests
    {
        [Fact]
        public void BuildersKeepTypeDirectionAndNull()
        {
            // A null value becomes DBNull.Value in the parameter, and ValueAsLong turns it back
            // into null.
            var id = SqlParameterEx.CreateAsBigInt("@Id", null, ParameterDirection.Output);
            Assert.Equal(SqlDbType.BigInt, id.SqlDbType);
            Assert.Equal(ParameterDirection.Output, id.Direction);
            Assert.Equal(DBNull.Value, id.Value);
            Assert.Null(id.ValueAsLong());

            // A bit parameter stores true as the int 1, not as a bool.
            Assert.Equal(1, SqlParameterEx.CreateAsBit("@On", true).Value);
            Assert.Equal(DBNull.Value, SqlParameterEx.CreateAsVarChar("@Name", (string)null).Value);
            // The run of two tabs becomes one space, giving "a b c", and the length of 3 cuts that
            // to "a b".
            Assert.Equal("a b", SqlParameterEx.CreateAsVarChar("@Name", "a\t\tb c", 3).Value);
            Assert.Equal(12.5m, SqlParameterEx.CreateAsMoney("@Amount", 12.5m).Value);
            Assert.Equal(7, SqlParameterEx.CreateAsInt("@Count", 7).ValueAsInt());
            Assert.Equal("x", SqlParameterEx.CreateAsVarChar("@Code", 'x').ValueAsString());
            Assert.Equal(SqlDbType.SmallDateTime, SqlParameterEx.CreateAsSmallDateTime("@When", new DateTime(2020, 1, 1)).SqlDbType);
            Assert.Equal(ParameterDirection.InputOutput, SqlParameterEx.IDParamAsInt().Direction);
            Assert.False(SqlParameterEx.CreateAsBit("@On", null).ValueAsBool());
        }

        [Fact]
        public void OutOfRangeValuesAreRefusedWithTheirName()
        {
            // 40000 is above the SQL smallint maximum of 32767, and -1 is below the tinyint
            // minimum of 0. Each is refused with a plain Exception whose message is the parameter
            // name, "=" and the value.
            Assert.Equal("@Small=40000.", Assert.Throws<Exception>(() => SqlParameterEx.CreateAsSmallInt("@Small", 40000)).Message);
            Assert.Equal("@Tiny=-1.", Assert.Throws<Exception>(() => SqlParameterEx.CreateAsTinyInt("@Tiny", -1)).Message);
            // A date as early as 31 December 1999 is refused. The reason is carried in the inner
            // exception, while the outer message starts with the parameter name.
            var early = Assert.Throws<Exception>(() => SqlParameterEx.CreateAsDateTime("@When", new DateTime(1999, 12, 31)));
            Assert.StartsWith("@When=", early.Message);
            Assert.Equal("Date value is too early", early.InnerException.Message);
            Assert.Equal(DBNull.Value, SqlParameterEx.CreateAsSmallInt("@Small", null).Value);
        }
    }

    public class DataReaderTests
    {
        /// <summary>
        /// One full row and one row of DBNull values. The reader is returned already positioned on
        /// the first row.
        /// </summary>
        private static DataTableReader Reader()
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(long));
            table.Columns.Add("Count", typeof(int));
            table.Columns.Add("Amount", typeof(decimal));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("When", typeof(DateTime));
            table.Columns.Add("Active", typeof(bool));
            table.Rows.Add(5L, 3, 9.5m, "Z", new DateTime(2025, 1, 2), true);
            table.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
            var reader = table.CreateDataReader();
            reader.Read();
            return reader;
        }

        [Fact]
        public void ReadsTypedValues()
        {
            var reader = Reader();

            Assert.Equal(5L, reader.GetLong("Id"));
            Assert.Equal(5L, reader.GetLongOrNull("Id"));
            Assert.Equal(3, reader.GetInt("Count"));
            Assert.Equal(3, reader.GetIntOrNull("Count"));
            Assert.Equal(9.5m, reader.GetDecimal("Amount", 0));
            Assert.Equal(9.5m, DataReaderEx.GetDecimalOrNull(reader, "Amount"));
            Assert.Equal("Z", reader.GetString("Name"));
            Assert.Equal("Z", reader.GetStringOrEmpty("Name"));
            Assert.Equal('Z', reader.GetChar("Name"));
            Assert.Equal(new DateTime(2025, 1, 2), reader.GetDateTime("When"));
            Assert.Equal(new DateTime(2025, 1, 2), reader.GetDateTimeOrNull("When"));
            Assert.True(reader.GetBoolean("Active"));
            Assert.True(DataReaderEx.HasColumn(reader, "Amount"));
            // Called explicitly on DataReaderEx, HasColumn matches case-sensitively. The extension
            // call reader.HasColumn on the next line gives true for "amount", so it binds to a
            // different method that ignores case.
            Assert.False(DataReaderEx.HasColumn(reader, "amount"));
            Assert.True(reader.HasColumn("amount"));
            Assert.False(reader.HasColumn("Missing"));
        }

        [Fact]
        public void NullsAndMissingColumnsGiveTheirFallbacks()
        {
            var reader = Reader();
            // The second Read moves onto the row where every column is DBNull.
            reader.Read();

            Assert.Equal(-1L, reader.GetLong("Id"));
            Assert.Null(reader.GetLongOrNull("Id"));
            Assert.Equal(-1, reader.GetInt("Count"));
            // A missing column does not throw. The given default of 8 comes back, just as -1 comes
            // back for a null Count when no default is passed.
            Assert.Equal(8, reader.GetInt("Missing", 8));
            Assert.Null(reader.GetIntOrNull("Count"));
            Assert.Equal(1m, reader.GetDecimal("Amount", 1m));
            Assert.Null(DataReaderEx.GetDecimalOrNull(reader, "Amount"));
            Assert.Null(reader.GetString("Name"));
            Assert.Equal("", reader.GetStringOrEmpty("Name"));
            // A null string column gives a space character, not '\0'.
            Assert.Equal(' ', reader.GetChar("Name"));
            Assert.Equal(default, reader.GetDateTime("When"));
            Assert.Null(reader.GetDateTimeOrNull("When"));
            Assert.True(reader.GetBoolean("Active", true));
        }
    }
}
