// Stand-in for BeltaliaLibNet, an outside product that cannot be had here. It holds only the
// members that LicenseInfo calls, and it refuses: every call reports an error and RefreshLicense
// does nothing.
namespace BeltaliaLibNetClasses
{
    public class BeltaliaLibNet
    {
        /// <summary>
        /// The error code every call reports; 0 would mean success.
        /// </summary>
        public const int NotLicensed = 1;

        public int GetLicenseInfo(ref string expiration, ref int bits)
        {
            bits = 0;
            return NotLicensed;
        }

        public int GetAmplibVersion(ref int major, ref int minor, ref int release, ref int build)
        {
            return NotLicensed;
        }

        public int GetCOMVersion(ref string versionText, ref int major, ref int minor, ref int release, ref int build)
        {
            return NotLicensed;
        }

        public void RefreshLicense(string primaryFolder, string secondaryFolder)
        {
        }

        public int SecurityEnableAppsFile(string licenseFile, int product, string description, uint oemId, uint oemPassword, string user, string company)
        {
            return NotLicensed;
        }
    }
}
