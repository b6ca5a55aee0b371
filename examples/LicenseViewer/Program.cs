using System.Windows.Forms;
using MelsaRia.Licensing;
using MelsaRia.Tools.Forms;

namespace MelsaRia.Examples
{
    /// <summary>
    /// Example: shows this machine's licence status, line by line, in the licence text window.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var licenseInfo = new LicenseInfo();
            var form = new RtfForm();
            foreach (var line in licenseInfo.LicenseText.Split(new[] { "\r\n" }, StringSplitOptions.None))
                form.AppendLine(line);
            Application.Run(form);
        }
    }
}
