/*
 * Holds one loaded module's file name, base address and image size, as built by
 * ProcessEx.CurrentModules.
 */
namespace MelsaRia.Tools.Extensions; 

public class Module
{
    public Module(string moduleName, IntPtr baseAddress, uint size)
    {
        ModuleName = moduleName;
        BaseAddress = baseAddress;
        Size = size;
    }

    public string ModuleName { get; set; }
    public IntPtr BaseAddress { get; set; }
    public uint Size { get; set; }
}
