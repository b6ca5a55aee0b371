namespace MelsaRia.Tools
{
    /// <summary>
    /// Distributed licence folders, read from the app settings of the same names.
    /// </summary>
    public class DistributedSettings
    {
        public bool DistributedEnabled { get; set; }
        public string PrimaryFolder { get; set; }
        public string SecondaryFolder { get; set; }

        public void Load()
        {
            DistributedEnabled = axConfig.GetConfigValueAsBool(nameof(DistributedEnabled), false);
            PrimaryFolder = axConfig.GetConfigValue(nameof(PrimaryFolder));
            SecondaryFolder = axConfig.GetConfigValue(nameof(SecondaryFolder));
        }
    }
}
