/*
 * Declares the licence manager's native entry points twice: once bound to the 64-bit DLL and once
 * to the 32-bit one, with the same names and signatures, so code that picks a class by process
 * bitness calls either one the same way. Nothing is loaded until a method is first called. At that
 * point the runtime finds the DLL by file name, and a missing file surfaces as
 * DllNotFoundException at that call. Most calls return an int code and pass data back through out,
 * ref or StringBuilder parameters. Handles travel as bare IntPtr values that the runtime never
 * frees.
 */
#pragma warning disable IDE1006 // Naming Styles
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MelsaRia.Internal.Licensing
{
	/// <summary>
	/// The licence manager's native library for 64-bit processes; BeltaliaLM chooses between the two.
	/// </summary>
	internal static class BeltaliaLM64
	{
		/// <summary>
		/// A bare file name goes through the normal Windows DLL search, such as the application
		/// folder, so the DLL has to be found there at run time. Calling into the 64-bit DLL from a
		/// 32-bit process fails with BadImageFormatException at the first call.
		/// </summary>
		private const string Dll = "BeltaliaLM64.dll";

		/// <summary>
		/// None of these imports sets SetLastError, so Marshal.GetLastWin32Error says nothing about
		/// their failures.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int LMGetLastError();
		/// <summary>
		/// With no CharSet given, DllImport marshals string arguments as null-terminated ANSI text.
		/// Characters outside the system code page, for example in a file name, can arrive altered.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int OpenLicenseFile(string filename, out IntPtr handle);
		[DllImport(Dll)]
		internal static extern int OpenLicenseInRegistry(string fileName, out IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int CreateLicenseFile(string filename);
		/// <summary>
		/// IntPtr is only a number to the runtime, so a handle from the open calls is never closed
		/// or freed automatically. Each one stays open until one of these close calls is made.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int CloseLicense(IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int CloseLicenseFile(ref IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int CloseLicenseFile(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int DeleteLicenseFromRegistry(string fileName);
		/// <summary>
		/// The uint travels by pointer in both directions, so what the native side stores in data
		/// is what the caller holds after the call.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int XferNumericData(IntPtr licHandle, uint mode, uint index, ref uint data);
		/// <summary>
		/// The StringBuilder becomes a writable native buffer of its current Capacity, and the text
		/// is copied back after the call. No size is passed, so the caller has to give the builder
		/// enough capacity first. The same holds for GetErrorText, GetServerPath, GetServerPath2,
		/// GetVersion and GetRoamFilename.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int XferStringData(IntPtr licHandle, uint mode, uint index, StringBuilder data);
		[DllImport(Dll)]
		internal static extern int GetExpirationDate(IntPtr licHandle, out uint expDate);
		/// <summary>
		/// data is a raw address that the caller supplies. The declaration fixes no size, so the
		/// memory behind it has to be large enough for whatever the native side writes.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int GetNicCompID(IntPtr data);
		[DllImport(Dll)]
		internal static extern int GetDiskCompID(IntPtr data);
		[DllImport(Dll)]
		internal static extern int zpp_valdate(IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int zpp_expired(IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int zpp_update(IntPtr licHandle, int flag);
		/// <summary>
		/// The bit field is passed by value here, so the native side cannot change the caller's
		/// copy. zpp_bitset below takes it by ref, so the changed field is written back.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int zpp_bittest(uint bitField, int bitNumber);
		[DllImport(Dll)]
		internal static extern int zpp_bitset(ref uint bit_field, int bit_number);
		[DllImport(Dll)]
		internal static extern int GetErrorText(int number, StringBuilder buffer);
		[DllImport(Dll)]
		internal static extern int IsServerLicense(IntPtr hLicenseFile);
		/// <summary>
		/// ref IntPtr hands over the address of the caller's handle variable, so the native side
		/// may write a new value into it. This also applies to the query IsUserLicenseActive.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int CloseLicenseUser(ref IntPtr hLicenseUser);
		[DllImport(Dll)]
		internal static extern int IsUserLicenseActive(ref IntPtr hLicenseUser);
		/// <summary>
		/// Two handles come back at once, of the kinds that CloseLicenseFile and CloseLicenseUser
		/// take. LicenseType crosses as its underlying integer. bIsTemporary and bAllowVM are plain
		/// ints, so the number passed is what arrives, with no bool conversion.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int OpenLicenseExOld(int nProductCode, LicenseType eType, int bIsTemporary, int bAllowVM, out IntPtr hLicenseFile, out IntPtr hLicenseUser);
		/// <summary>
		/// nAvailable and nUsed are both out values written by the native side. The int result is
		/// the status, not a count.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int GetRoamingUserCounts(IntPtr hLicenseFile, int product, int bIsTemporary, out int nAvailable, out int nUsed);
		[DllImport(Dll)]
		internal static extern int GetServerPath(StringBuilder serverPath);
		[DllImport(Dll)]
		internal static extern int GetServerPath2(StringBuilder serverPath);
		[DllImport(Dll)]
		internal static extern int SetServerPath(string serverPath);
		[DllImport(Dll)]
		internal static extern int SetServerPath2(string serverPath);
		[DllImport(Dll)]
		internal static extern int SetServerPathForAdmin(string serverPath);
		[DllImport(Dll)]
		internal static extern int SetDistributedLicenseFolders(string primaryFolder, string secondaryFolder);
		[DllImport(Dll)]
		internal static extern int CopyLicenseToFile(IntPtr hLicenseFile, string filename);
		[DllImport(Dll)]
		internal static extern int ValidateMachine(IntPtr hLicenseFile, int nAllowVM);
		[DllImport(Dll)]
		internal static extern int SetExpirationDate(IntPtr hLicenseFile, int month_hours, int day_minutes, int year_secs);
		[DllImport(Dll)]
		internal static extern int IsUNCRequired(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int GetVersion(StringBuilder version);
		[DllImport(Dll)]
		internal static extern int IsRoamingLicense(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int ValidateExpirationDate(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int SetDirDateTime(IntPtr hLicenseFile, int year, int month, int day, int hour, int min, int sec);
		/// <summary>
		/// Date and time come back as six separate ints. Building a DateTime from them is up to the
		/// caller, and the DateTime constructor throws on any part that is out of range.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int GetDirDateTime2(IntPtr hLicenseFile, out int year, out int month, out int day, out int hour, out int min, out int sec);
		[DllImport(Dll)]
		internal static extern int ValidateDirectoryDate(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int OpenLicenseInRegistryEx(int nProductCode, int bIsTemporary, out IntPtr hLicenseFile);
		/// <summary>
		/// sbFullPath is the output buffer and strServerPath an input string. The capacity rule
		/// given at XferStringData applies to the builder.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int GetRoamFilename(StringBuilder sbFullPath, int nTemporary, string strServerPath, int nProductCode);
		[DllImport(Dll)]
		internal static extern int IsLSLicense(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int IsLSVirtualAllowed(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int LMIsVirtualMachine();
		[DllImport(Dll)]
		internal static extern int GetLastUsedDateTime(IntPtr hLicenseFile, out int year, out int month, out int day, out int hour, out int min, out int sec);
		[DllImport(Dll)]
		internal static extern int GetExpirationDate2(IntPtr hLicenseFile, out int year, out int month, out int day);
		/// <summary>
		/// OpenLicenseExPrivate and OpenLicense2020Private take the same options type and give the
		/// same pair of handles. The 2020 form adds two licence strings, like
		/// RoamingUsersAvailable2020 further down.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int OpenLicenseExPrivate(LMOpenOptions options, out IntPtr hLicenseFile, out IntPtr hLicenseUser);
		[DllImport(Dll)]
		internal static extern int OpenLicense2020Private(LMOpenOptions options, string primaryLicense, string secondaryLicense, out IntPtr hLicenseFile, out IntPtr hLicenseUser);
		/// <summary>
		/// This import is where the library itself produces an LMOpenOptions value, through an out
		/// parameter.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int InitOpenOptions(out LMOpenOptions options);
		/// <summary>
		/// MarshalAs Bool reads the return value as a 4-byte Win32 BOOL, where any nonzero value
		/// becomes true.
		/// </summary>
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool LicServer_IsLicenseServer();
		[DllImport(Dll)]
		internal static extern int LicServer_GetNumUsersAllowed();
		/// <summary>
		/// The reset calls return void, so there is no status code to check. The same holds for
		/// AMPWEB_Reset and ItemCount_Reset.
		/// </summary>
		[DllImport(Dll)]
		internal static extern void LicServer_Reset();
		[DllImport(Dll)]
		internal static extern int LMGetLicMgrLastModified(out int YYYYMMDD, out int HHMM);
		[DllImport(Dll)]
		internal static extern int IsRoamable(int nProduct);
		/// <summary>
		/// This returns its uint value directly rather than through a status code and an out
		/// parameter.
		/// </summary>
		[DllImport(Dll)]
		internal static extern uint BELTALIA_Features(int nProduct);
		/// <summary>
		/// Only a raw pointer comes back. The marshaller neither reads nor frees what it points to,
		/// so the caller converts it, and the declaration does not say who owns that memory.
		/// </summary>
		[DllImport(Dll)]
		internal static extern IntPtr BELTALIA_Customer(int nProduct);
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool AMPWEB_IsEnabled();
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool AMPWEB_CAR();
		[DllImport(Dll)]
		internal static extern uint AMPWEB_Features();
		[DllImport(Dll)]
		internal static extern void AMPWEB_Reset();
		/// <summary>
		/// The method has the same name as the type it fills. In the parameter list C# resolves
		/// that name as the type.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int BeltaliaLMAuthorization(IntPtr hLicenseFile, out BeltaliaLMAuthorization Auth);
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool IsTransferLicense(IntPtr hLicenseFile);
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool IsInternalTemporary(IntPtr hLicenseFile);
		/// <summary>
		/// Plain bool parameters marshal as 4-byte Win32 BOOL values by default, so true arrives as
		/// 1 and false as 0.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int GetStaleRoamingUserCount(int product, bool bIsTemporary, bool bPrimaryServer, out int nStaleCount);
		/// <summary>
		/// Unlike the other StringBuilder imports, this one also takes a capacity argument
		/// alongside the builder.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int AX9LIB_DaysLeftText(StringBuilder text, int capacity);
		[DllImport(Dll)]
		internal static extern int AX9LIB_DaysLeft();
		[DllImport(Dll)]
		internal static extern int AMPLIB_DaysLeftText(StringBuilder text, int capacity);
		[DllImport(Dll)]
		internal static extern int AMPLIB_DaysLeft();
		/// <summary>
		/// Both ref values go in and come back out. The caller's starting values reach the native
		/// side, and the bool crosses as a 4-byte BOOL.
		/// </summary>
		[DllImport(Dll)]
		internal static extern int RoamingUsersAvailable(int nProductCode, ref bool isRoamingEnvironment, ref int available);
		[DllImport(Dll)]
		internal static extern int RoamingUsersAvailable2020(int nProductCode, string primaryLicense, string secondaryLicense, ref bool isRoamingEnvironment, ref int available);
		[DllImport(Dll)]
		internal static extern void ItemCount_Reset();
		[DllImport(Dll)]
		internal static extern int ItemCount_DaysLeft();
	}

	/// <summary>
	/// The licence manager's native library for 32-bit processes; BeltaliaLM chooses between the two.
	/// </summary>
	internal static class BeltaliaLM32
	{
		/// <summary>
		/// Every declaration in this class mirrors BeltaliaLM64, so an added or changed entry point
		/// has to change in both classes. In a 32-bit process the default Winapi calling convention
		/// is stdcall, so this DLL's exports must use it. IntPtr handles and the BELTALIA_Customer
		/// pointer are 4 bytes wide here rather than 8.
		/// </summary>
		private const string Dll = "BeltaliaLM32.dll";

		[DllImport(Dll)]
		internal static extern int LMGetLastError();
		[DllImport(Dll)]
		internal static extern int OpenLicenseFile(string filename, out IntPtr handle);
		[DllImport(Dll)]
		internal static extern int OpenLicenseInRegistry(string fileName, out IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int CreateLicenseFile(string filename);
		[DllImport(Dll)]
		internal static extern int CloseLicense(IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int CloseLicenseFile(ref IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int CloseLicenseFile(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int DeleteLicenseFromRegistry(string fileName);
		[DllImport(Dll)]
		internal static extern int XferNumericData(IntPtr licHandle, uint mode, uint index, ref uint data);
		[DllImport(Dll)]
		internal static extern int XferStringData(IntPtr licHandle, uint mode, uint index, StringBuilder data);
		[DllImport(Dll)]
		internal static extern int GetExpirationDate(IntPtr licHandle, out uint expDate);
		[DllImport(Dll)]
		internal static extern int GetNicCompID(IntPtr data);
		[DllImport(Dll)]
		internal static extern int GetDiskCompID(IntPtr data);
		[DllImport(Dll)]
		internal static extern int zpp_valdate(IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int zpp_expired(IntPtr licHandle);
		[DllImport(Dll)]
		internal static extern int zpp_update(IntPtr licHandle, int flag);
		[DllImport(Dll)]
		internal static extern int zpp_bittest(uint bitField, int bitNumber);
		[DllImport(Dll)]
		internal static extern int zpp_bitset(ref uint bit_field, int bit_number);
		[DllImport(Dll)]
		internal static extern int GetErrorText(int number, StringBuilder buffer);
		[DllImport(Dll)]
		internal static extern int IsServerLicense(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int CloseLicenseUser(ref IntPtr hLicenseUser);
		[DllImport(Dll)]
		internal static extern int IsUserLicenseActive(ref IntPtr hLicenseUser);
		[DllImport(Dll)]
		internal static extern int OpenLicenseExOld(int nProductCode, LicenseType eType, int bIsTemporary, int bAllowVM, out IntPtr hLicenseFile, out IntPtr hLicenseUser);
		[DllImport(Dll)]
		internal static extern int GetRoamingUserCounts(IntPtr hLicenseFile, int product, int bIsTemporary, out int nAvailable, out int nUsed);
		[DllImport(Dll)]
		internal static extern int GetServerPath(StringBuilder serverPath);
		[DllImport(Dll)]
		internal static extern int GetServerPath2(StringBuilder serverPath);
		[DllImport(Dll)]
		internal static extern int SetServerPath(string serverPath);
		[DllImport(Dll)]
		internal static extern int SetServerPath2(string serverPath);
		[DllImport(Dll)]
		internal static extern int SetServerPathForAdmin(string serverPath);
		[DllImport(Dll)]
		internal static extern int SetDistributedLicenseFolders(string primaryFolder, string secondaryFolder);
		[DllImport(Dll)]
		internal static extern int CopyLicenseToFile(IntPtr hLicenseFile, string filename);
		[DllImport(Dll)]
		internal static extern int ValidateMachine(IntPtr hLicenseFile, int nAllowVM);
		[DllImport(Dll)]
		internal static extern int SetExpirationDate(IntPtr hLicenseFile, int month_hours, int day_minutes, int year_secs);
		[DllImport(Dll)]
		internal static extern int IsUNCRequired(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int GetVersion(StringBuilder version);
		[DllImport(Dll)]
		internal static extern int IsRoamingLicense(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int ValidateExpirationDate(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int SetDirDateTime(IntPtr hLicenseFile, int year, int month, int day, int hour, int min, int sec);
		[DllImport(Dll)]
		internal static extern int GetDirDateTime2(IntPtr hLicenseFile, out int year, out int month, out int day, out int hour, out int min, out int sec);
		[DllImport(Dll)]
		internal static extern int ValidateDirectoryDate(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int OpenLicenseInRegistryEx(int nProductCode, int bIsTemporary, out IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int GetRoamFilename(StringBuilder sbFullPath, int nTemporary, string strServerPath, int nProductCode);
		[DllImport(Dll)]
		internal static extern int IsLSLicense(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int IsLSVirtualAllowed(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int LMIsVirtualMachine();
		[DllImport(Dll)]
		internal static extern int GetLastUsedDateTime(IntPtr hLicenseFile, out int year, out int month, out int day, out int hour, out int min, out int sec);
		[DllImport(Dll)]
		internal static extern int GetExpirationDate2(IntPtr hLicenseFile, out int year, out int month, out int day);
		[DllImport(Dll)]
		internal static extern int OpenLicenseExPrivate(LMOpenOptions options, out IntPtr hLicenseFile, out IntPtr hLicenseUser);
		[DllImport(Dll)]
		internal static extern int OpenLicense2020Private(LMOpenOptions options, string primaryLicense, string secondaryLicense, out IntPtr hLicenseFile, out IntPtr hLicenseUser);
		[DllImport(Dll)]
		internal static extern int InitOpenOptions(out LMOpenOptions options);
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool LicServer_IsLicenseServer();
		[DllImport(Dll)]
		internal static extern int LicServer_GetNumUsersAllowed();
		[DllImport(Dll)]
		internal static extern void LicServer_Reset();
		[DllImport(Dll)]
		internal static extern int LMGetLicMgrLastModified(out int YYYYMMDD, out int HHMM);
		[DllImport(Dll)]
		internal static extern int IsRoamable(int nProduct);
		[DllImport(Dll)]
		internal static extern uint BELTALIA_Features(int nProduct);
		[DllImport(Dll)]
		internal static extern IntPtr BELTALIA_Customer(int nProduct);
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool AMPWEB_IsEnabled();
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool AMPWEB_CAR();
		[DllImport(Dll)]
		internal static extern uint AMPWEB_Features();
		[DllImport(Dll)]
		internal static extern void AMPWEB_Reset();
		[DllImport(Dll)]
		internal static extern int BeltaliaLMAuthorization(IntPtr hLicenseFile, out BeltaliaLMAuthorization Auth);
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool IsTransferLicense(IntPtr hLicenseFile);
		[DllImport(Dll)]
		[return: MarshalAs(UnmanagedType.Bool)]
		internal static extern bool IsInternalTemporary(IntPtr hLicenseFile);
		[DllImport(Dll)]
		internal static extern int GetStaleRoamingUserCount(int product, bool bIsTemporary, bool bPrimaryServer, out int nStaleCount);
		[DllImport(Dll)]
		internal static extern int AX9LIB_DaysLeftText(StringBuilder text, int capacity);
		[DllImport(Dll)]
		internal static extern int AX9LIB_DaysLeft();
		[DllImport(Dll)]
		internal static extern int AMPLIB_DaysLeftText(StringBuilder text, int capacity);
		[DllImport(Dll)]
		internal static extern int AMPLIB_DaysLeft();
		[DllImport(Dll)]
		internal static extern int RoamingUsersAvailable(int nProductCode, ref bool isRoamingEnvironment, ref int available);
		[DllImport(Dll)]
		internal static extern int RoamingUsersAvailable2020(int nProductCode, string primaryLicense, string secondaryLicense, ref bool isRoamingEnvironment, ref int available);
		[DllImport(Dll)]
		internal static extern void ItemCount_Reset();
		[DllImport(Dll)]
		internal static extern int ItemCount_DaysLeft();
	}

}
#pragma warning restore IDE1006 // Naming Styles

