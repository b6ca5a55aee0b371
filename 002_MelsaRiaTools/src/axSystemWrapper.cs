/*
 * Declares a nested enum that classifies a machine type, with Unknown as zero.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MelsaRia.Tools
{
  public class axSystemWrapper
  {
    public enum EMachineType
    {
      Unknown = 0,
      KnownVirutal = 1,
      KnownNative = 2
    }
  }

}
