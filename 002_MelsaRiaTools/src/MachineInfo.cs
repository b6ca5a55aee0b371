using DeviceId;

namespace MelsaRia.Tools
{
    /// <summary>
    /// Collect some key tidbits about the machine.
    /// </summary>
    public class MachineInfo
    {

        /// <summary>
        /// Creates a unique ID for the machine.
        /// Does not change unless major hardware change.
        /// </summary>
        /// <returns></returns>
        public static string GetUniqueDeviceId()
        {
            //this combo is supposed to be pretty stable
            return new DeviceIdBuilder()
            .AddMachineName()
            .AddOsVersion()
            .AddMacAddress()
            .ToString();
        }

    }
}
