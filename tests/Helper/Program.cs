using MelsaRia.Tools;

namespace MelsaRia.Tests.Helper
{
    /// <summary>
    /// "exit N" prints a line and exits with N; "stderr N" writes N characters to standard error, then a
    /// line to standard output, and exits with 1; "config KEY VALUE" prints the setting, then saves the new
    /// value ("setting KEY VALUE" saves it through SetAppSetting); "registry" runs that job and prints what
    /// it reads back, one "name=value" a line.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            switch (args[0])
            {
                case "exit":
                    Console.WriteLine("exiting with " + args[1]);
                    return int.Parse(args[1]);
                case "stderr":
                    Console.Error.Write(new string('x', int.Parse(args[1])));
                    Console.WriteLine("done");
                    return 1;
                case "config":
                case "setting":
                    Console.WriteLine("before=" + axConfig.GetConfigValue(args[1], "default"));
                    if (args[0] == "setting")
                        axConfig.SetAppSetting(args[1], args[2]);
                    else
                        axConfig.SaveOrAddAppSetting(args[1], args[2]);
                    return 0;
                case "registry":
                    var registry = new Registry();
                    Console.WriteLine("open=" + registry.OpenUserAppKey(true));
                    Console.WriteLine("set=" + registry.SetValue("Folder", "/data/in"));
                    registry.SetValue("Enabled", "TRUE");
                    Console.WriteLine("folder=" + registry.GetValueAsString("Folder", "none"));
                    Console.WriteLine("missing=" + registry.GetValueAsString("Missing", "none"));
                    Console.WriteLine("default=" + registry.GetValue("Missing", "dflt"));
                    Console.WriteLine("enabled=" + registry.GetValueAsBool("Enabled", false));
                    Console.WriteLine("values=" + string.Join(",", registry.Values.OrderBy(v => v)));
                    Console.WriteLine("deleted=" + registry.DeleteValue("Folder") + "," + registry.DeleteValue("Enabled"));
                    Console.WriteLine("after=" + registry.GetValueAsString("Folder", "none"));
                    Console.WriteLine("sub=" + registry.OpenSubKey("Jobs", true));
                    registry.CloseKey();
                    Console.WriteLine("subkeys=" + string.Join(",", registry.SubKeys));
                    Console.WriteLine("deletekey=" + registry.DeleteKey("Jobs"));
                    registry.Close();
                    return 0;
            }
            return 2;
        }
    }
}
