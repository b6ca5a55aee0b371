using System.Reflection;
using MelsaRia.Licensing;
using Xunit;

namespace MelsaRia.Tests
{
    public class LicenseGeneratorTests : TestBase
    {
        private static int RunGenerator(params string[] args)
        {
            var main = Assembly.Load("MelsaRiaLicenseGenerator").EntryPoint;
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void WritesTheLicenceFileAndItsKeys()
        {
            var folder = Path.Combine(Folder, "new");

            Assert.Equal(0, RunGenerator("250", folder));

            Assert.True(File.Exists(Path.Combine(folder, ItemCountLicenseEncryption.EncryptedKeyFilename)));
            Assert.True(File.Exists(Path.Combine(folder, ItemCountLicenseEncryption.EncryptedIVFilename)));
            var text = new ItemCountLicenseEncryption(folder).ReadFromEncryptedFile(Path.Combine(folder, ItemCountLicenseEncryption.LicenseFilename));
            Assert.Equal($"250,0,{DateTime.Today},melsaria", text);
        }
    }
}
