/*
 * Tests the licensing pieces: the generator program run in-process through its entry point, the
 * comma-separated ItemCount record, the encrypted licence file with its key files, and the checks
 * that refuse licences on this machine. Tests that touch disk or the event log derive from
 * TestBase and use its Folder and EventLogEntries. Event log checks count the entries before
 * acting, so only new ones are examined.
 */
using System.Reflection;
using MelsaRia.Licensing;
using MelsaRia.Tools;
using Xunit;

namespace MelsaRia.Tests
{
    public class LicenseGeneratorTests : TestBase
    {
        private static int RunGenerator(params string[] args)
        {
            // The generator's Main is invoked by reflection with the argument array wrapped as its
            // single parameter; its int return is the exit code.
            var main = Assembly.Load("MelsaRiaLicenseGenerator").EntryPoint;
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void WritesTheLicenceFileAndItsKeys()
        {
            var folder = Path.Combine(Folder, "new");

            // The target folder does not exist yet; success means exit code 0 with the key, IV and
            // licence files all created in it.
            Assert.Equal(0, RunGenerator("250", folder));

            Assert.True(File.Exists(Path.Combine(folder, ItemCountLicenseEncryption.EncryptedKeyFilename)));
            Assert.True(File.Exists(Path.Combine(folder, ItemCountLicenseEncryption.EncryptedIVFilename)));
            var text = new ItemCountLicenseEncryption(folder).ReadFromEncryptedFile(Path.Combine(folder, ItemCountLicenseEncryption.LicenseFilename));
            // The decrypted licence holds items per day, items used (0), today's date and the
            // machine identifier, separated by commas.
            Assert.Equal($"250,0,{DateTime.Today},melsaria", text);
        }

        [Theory]
        [InlineData("Number of clicks must be a number. (Read: abc)", "abc", "{folder}")]
        [InlineData("License filepath must be provided.", "250", " ")]
        [InlineData("requires 2 parameters", "250")]
        public void RefusesBadArgumentsWithAnErrorEntry(string reason, params string[] args)
        {
            // InlineData needs constants, so the {folder} placeholder is replaced here with the
            // per-test folder.
            args = args.Select(a => a.Replace("{folder}", Folder)).ToArray();
            var before = EventLogEntries().Count;

            Assert.Equal(1, RunGenerator(args));

            var entry = Assert.Single(EventLogEntries().Skip(before));
            // EventLogEntryType.Error has the value 1, so each refusal must log one error entry
            // naming the reason and write no licence file.
            Assert.Contains("EntryType: 1", entry);
            Assert.Contains(reason, entry);
            Assert.False(File.Exists(Path.Combine(Folder, ItemCountLicenseEncryption.LicenseFilename)));
        }
    }

    public class ItemCountTests
    {
        [Fact]
        public void ReadsBackWhatItWrites()
        {
            // Round trip: a fresh count is serialized, parsed, given 7 used items, then serialized
            // and parsed again, and all four fields must survive.
            var count = new ItemCount(new ItemCount(100, DateTime.Today).ToString()) { ItemsUsed = 7 };

            var read = new ItemCount(count.ToString());

            Assert.Equal(100, read.AvailableItemsPerDay);
            Assert.Equal(7, read.ItemsUsed);
            Assert.Equal(DateTime.Today, read.Today);
            Assert.Equal(MachineInfo.GetUniqueDeviceId(), read.MachineUniqueIdentifier);
        }

        [Fact]
        public void AnEarlierDayStartsWithNothingUsed()
        {
            // A record dated yesterday is read as a new day: items used resets to 0 and the date
            // moves to today.
            var read = new ItemCount($"100,40,{DateTime.Today.AddDays(-1)},MELSARIA");

            Assert.Equal(0, read.ItemsUsed);
            Assert.Equal(DateTime.Today, read.Today);
        }

        [Theory]
        [InlineData("100,0,{today},another-machine", "machine Id is not the same")]
        [InlineData("100,0,{today}", "expects 4 fields")]
        [InlineData("many,0,{today},melsaria", "'available items per day' must be an integer")]
        [InlineData("100,1.5,{today},melsaria", "'items used' must be an integer")]
        [InlineData("100,0,not a date,melsaria", "'date' must be a date")]
        public void RefusesABadLine(string line, string message)
        {
            // The date is inserted with DateTime.ToString in the current culture, the same form
            // the valid lines use.
            var ex = Assert.Throws<InvalidDataException>(() => new ItemCount(line.Replace("{today}", DateTime.Today.ToString())));
            Assert.Contains(message, ex.Message);
        }
    }

    public class ItemCountLicenseEncryptionTests : TestBase
    {
        [Fact]
        public void KeysAreMadeOnceAndShared()
        {
            var file = Path.Combine(Folder, "data.lic");
            // Saving needs an existing target file, as the missing.lic case below shows, so an
            // empty one is created first.
            File.WriteAllText(file, "");
            var first = new ItemCountLicenseEncryption(Folder);
            var key = File.ReadAllBytes(first.EncryptedKeyFilepath);

            first.SaveToEncryptedFile("5,1,day,id", file);
            var second = new ItemCountLicenseEncryption(Folder);

            Assert.NotEqual("5,1,day,id", File.ReadAllText(file));
            Assert.Equal("5,1,day,id", second.ReadFromEncryptedFile(file));
            // A second instance over the same folder reuses the key file made by the first instead
            // of generating a new one, so it can decrypt what the first wrote.
            Assert.Equal(key, File.ReadAllBytes(second.EncryptedKeyFilepath));
        }

        [Fact]
        public void RefusesEmptyAndMissingFilesAndABlankPath()
        {
            var encryption = new ItemCountLicenseEncryption(Folder);
            var empty = Path.Combine(Folder, "empty.lic");
            // A file holding only whitespace counts as empty.
            File.WriteAllText(empty, " ");

            Assert.Contains("is empty", Assert.Throws<InvalidOperationException>(() => encryption.ReadFromEncryptedFile(empty)).Message);
            Assert.Contains("does not exist", Assert.Throws<ArgumentException>(() => encryption.SaveToEncryptedFile("x", Path.Combine(Folder, "missing.lic"))).Message);
            Assert.Throws<ArgumentNullException>(() => new ItemCountLicenseEncryption(" "));
        }
    }

    public class LicenceCheckTests
    {
        [Fact]
        public void ItemCountLicenseIsRefused()
        {
            var ex = Assert.Throws<Exception>(() => new ItemCountLicenseInfo());
            // The constructor wraps the failure, so the reason is carried on the inner exception.
            Assert.Equal("Item Count license is not found", ex.InnerException.Message);
        }

        [Fact]
        public void ItemCounterIsRefused()
        {
            var ex = Assert.Throws<InvalidOperationException>(() => new ItemCounter(new FileLogger()));
            Assert.Contains("The item count license either does not exist or could not be loaded", ex.Message);
        }

        [Fact]
        public void ProductLicencesAreRefusedAndSaySo()
        {
            var settings = new DistributedSettings();
            settings.Load();
            Assert.True(settings.DistributedEnabled);

            var info = new LicenseInfo(new FileLogger(Path.GetTempPath()));

            // No product library is licensed here, so the error text collects each library's
            // failure, and the licence text reports version errors and a maximum file size of 0.
            Assert.Contains("AX937LIB is not licensed", info.ErrorMessage);
            Assert.Contains("Amplib GetLicenseEx returned with error = 1\n", info.ErrorMessage);
            Assert.False(info.AMPLIBOK);
            Assert.False(info.ICLOK);
            Assert.Contains("X9Lib Version Error", info.LicenseText);
            Assert.Contains("BeltaliaLib Version Error", info.LicenseText);
            Assert.Contains("Maximum ICL file size is: 0", info.LicenseText);
        }
    }
}
