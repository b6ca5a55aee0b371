// Stand-in for X9Lib, an outside product that cannot be had here. It holds only the members that
// LicenseInfo calls, and it refuses: every call reports an error and RefreshLicense does nothing.
namespace MelsaRia.X9Lib
{
    public enum X9Result
    {
        BELTALIA_NONE = 0,
        BELTALIA_NOT_LICENSED = 1
    }

    public enum LicAvailability
    {
        LOSE_INV
    }

    public enum LicProductCode
    {
        AX9LIB,
        AMPLIB
    }

    public interface IX9Lib
    {
        X9Result GetLicenseInfo(ref string database, ref uint bits);
        X9Result GetMessage(X9Result result, ref string message);
        X9Result GetVersion(ref string versionText, ref int major, ref int minor, ref int release, ref int build);
        X9Result GetLicenseAvailability(LicProductCode product, ref LicAvailability availability, ref string message);
        void RefreshLicense(string primaryFolder, string secondaryFolder);
        X9Result SecurityEnableAppsFile(string licenseFile, int product, string description, uint oemId, uint oemPassword, string user, string company);
    }

    public class X9Lib : IX9Lib
    {
        private const string Refusal = "X9Lib is a stand-in that grants no licence.";

        public X9Result GetLicenseInfo(ref string database, ref uint bits)
        {
            bits = 0;
            return X9Result.BELTALIA_NOT_LICENSED;
        }

        public X9Result GetMessage(X9Result result, ref string message)
        {
            message = Refusal;
            return X9Result.BELTALIA_NOT_LICENSED;
        }

        public X9Result GetVersion(ref string versionText, ref int major, ref int minor, ref int release, ref int build)
        {
            return X9Result.BELTALIA_NOT_LICENSED;
        }

        public X9Result GetLicenseAvailability(LicProductCode product, ref LicAvailability availability, ref string message)
        {
            availability = LicAvailability.LOSE_INV;
            message = Refusal;
            return X9Result.BELTALIA_NOT_LICENSED;
        }

        public void RefreshLicense(string primaryFolder, string secondaryFolder)
        {
        }

        public X9Result SecurityEnableAppsFile(string licenseFile, int product, string description, uint oemId, uint oemPassword, string user, string company)
        {
            return X9Result.BELTALIA_NOT_LICENSED;
        }
    }
}
