/*
 * Declares three psapi.dll entry points and the struct that one of them fills. Together they list
 * a process's loaded modules with their file paths and memory ranges.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace MelsaRia.Tools.Extensions;

/// <summary>
/// Windows' psapi.dll, as ProcessEx.CurrentModules calls it. Windows only.
/// </summary>
internal static class Native
{
    /// <summary>
    /// Lists both 32-bit and 64-bit modules.
    /// </summary>
    internal const int LIST_MODULES_ALL = 0x03;

    [StructLayout(LayoutKind.Sequential)]
    internal struct ModuleInformation
    {
        public IntPtr lpBaseOfDll;
        public uint SizeOfImage;
        public IntPtr EntryPoint;
    }

    /// <summary>
    /// The call fills lphModule with up to cb bytes of handles and reports in lpcbNeeded the bytes
    /// the full list needs. When that exceeds cb, the call has to be repeated with a larger array.
    /// </summary>
    [DllImport("psapi.dll", SetLastError = true)]
    internal static extern bool EnumProcessModulesEx(IntPtr hProcess, [Out] IntPtr[] lphModule, int cb, out int lpcbNeeded, uint dwFilterFlag);

    /// <summary>
    /// CharSet.Auto selects the Unicode GetModuleFileNameExW on Windows, and nSize counts
    /// characters, not bytes.
    /// </summary>
    [DllImport("psapi.dll", CharSet = CharSet.Auto)]
    internal static extern uint GetModuleFileNameEx(IntPtr hProcess, IntPtr hModule, [Out] StringBuilder lpBaseName, uint nSize);

    [DllImport("psapi.dll", SetLastError = true)]
    internal static extern bool GetModuleInformation(IntPtr hProcess, IntPtr hModule, out ModuleInformation lpmodinfo, uint cb);
}
