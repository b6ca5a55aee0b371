#pragma warning disable IDE1006 // Naming Styles
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;

namespace MelsaRia.Internal.Licensing
{
	/// <summary>
	/// Exception when BeltaliaLibException is thrown
	/// </summary>
	[System.Serializable()]
	internal class BeltaliaLMException : System.ApplicationException
	{
		/// <summary>
		/// BeltaliaLibException Constructor
		/// </summary>
		/// <param name="err">error code</param>
		internal BeltaliaLMException(int err) : base(BeltaliaLM.GetErrorText(err))
		{
		}

		/// <summary>
		/// BeltaliaLibException Constructor using the last error
		/// </summary>
		internal BeltaliaLMException() : base(BeltaliaLM.GetErrorText())
		{
		}
	}

	/// <summary>
	/// Summary description for BeltaliaLM.
	/// </summary>
	internal static class BeltaliaLM
	{
		/// <summary>
		/// Chosen once per process: 8-byte pointers mean a 64-bit process, so every wrapper below
		/// calls the BeltaliaLM64 bindings, otherwise BeltaliaLM32. The native library loaded must match the
		/// process bitness.
		/// </summary>
		private static bool Is64 = IntPtr.Size == 8 ? true : false;
	
		/// <summary>
		/// Native calls report Success (1) or Fail (0); several also return other nonzero error
		/// codes, so callers compare against Success rather than testing for nonzero.
		/// </summary>
		public const int Fail    = 0;
		public const int Success = 1;

		internal const int MaxNicLength = 20;
		internal const int MaxDiskIdLength = 20;
		internal const int MaxPathLength = 255;
		internal const int MaxErrorTextLength = 255;
		/// <summary>
		/// Retry loops make at most NumRetries attempts with RetrySleep milliseconds between them,
		/// so a call that keeps failing blocks for about 10 x 1000 ms = 10 seconds.
		/// </summary>
		private const int NumRetries = 10;
		private const int RetrySleep = 1000;

		/// <summary>
		/// LMGetLastError
		/// </summary>
		/// <returns>last error code</returns>
		/// <see>GetErrorText</see>
		internal static int LMGetLastError()
		{
			if(Is64)
				return BeltaliaLM64.LMGetLastError();
			else
				return BeltaliaLM32.LMGetLastError();
		}
		
		/// <summary>
		/// OpenLicenseFile
		/// </summary>
		/// <param name="filename">file name</param>
		/// <param name="handle">handle</param>
		/// <returns></returns>
		/// <see>CloseLicense</see>
		internal static int OpenLicenseFile(string filename, out System.IntPtr handle)
		{
			if(Is64)
				return BeltaliaLM64.OpenLicenseFile(filename, out handle);
			else
				return BeltaliaLM32.OpenLicenseFile(filename, out handle);
		}

		/// <summary>
		/// OpenLicenseInRegistry
		/// </summary>
		/// <param name="fileName">file name</param>
		/// <param name="licHandle">license handle</param>
		/// <returns></returns>
		/// <see>CloseLicense</see>
		internal static int OpenLicenseInRegistry(string fileName, out System.IntPtr licHandle)
		{
			if(Is64)
				return BeltaliaLM64.OpenLicenseInRegistry(fileName, out licHandle);
			else
				return BeltaliaLM32.OpenLicenseInRegistry(fileName, out licHandle);
		}

		/// <summary>
		/// CreateLicenseFile
		/// </summary>
		/// <param name="filename">file name</param>
		/// <returns></returns>
		internal static int CreateLicenseFile(string filename)
		{
			if(Is64)
				return BeltaliaLM64.CreateLicenseFile(filename);
			else
				return BeltaliaLM32.CreateLicenseFile(filename);
		}

		/// <summary>
		/// CloseLicense
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <returns></returns>
		/// <seealso>OpenLicenseInRegistry</seealso>
		/// <seealso>OpenLicenseFile</seealso>
		internal static int CloseLicense(System.IntPtr licHandle)
		{
			if(Is64)
				return BeltaliaLM64.CloseLicense(licHandle);
			else
				return BeltaliaLM32.CloseLicense(licHandle);
		}

		/// <summary>
		/// CloseLicenseFile
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <returns></returns>
		/// <see>OpenLicenseInRegistry</see>
		/// <see>OpenLicenseFile</see>
		internal static int CloseLicenseFile(ref System.IntPtr licHandle)
		{
			if(Is64)
				return BeltaliaLM64.CloseLicenseFile(ref licHandle);
			else
				return BeltaliaLM32.CloseLicenseFile(ref licHandle);
		}

		/// <summary>
		/// DeleteLicenseFromRegistry
		/// </summary>
		/// <param name="fileName">file name</param>
		/// <returns></returns>
		internal static int DeleteLicenseFromRegistry(string fileName)
		{
			if(Is64)
				return BeltaliaLM64.DeleteLicenseFromRegistry(fileName);
			else
				return BeltaliaLM32.DeleteLicenseFromRegistry(fileName);
		}
		
		/// <summary>
		/// LMXferNumericData
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <param name="mode">mode</param>
		/// <param name="index">index</param>
		/// <param name="data">numeric data</param>
		/// <returns></returns>
		/// <see>XferStringData</see>
		internal static int XferNumericData(System.IntPtr licHandle, uint mode, uint index, ref uint data)
		{
			if(Is64)
				return BeltaliaLM64.XferNumericData(licHandle, mode, index, ref data);
			else
				return BeltaliaLM32.XferNumericData(licHandle, mode, index, ref data);
		}

		/// <summary>
		/// XferStringData
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <param name="mode">mode</param>
		/// <param name="index">index</param>
		/// <param name="data">string data</param>
		/// <returns></returns>
		/// <see>XferNumericData</see>
		internal static int XferStringData(System.IntPtr licHandle, uint mode, uint index, StringBuilder data)
		{
			if(Is64)
				return BeltaliaLM64.XferStringData(licHandle, mode, index, data);
			else
				return BeltaliaLM32.XferStringData(licHandle, mode, index, data);
		}

		/// <summary>
		/// Returns the month, day, and last two digits of year with century
		/// as zeros.
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <param name="expDate">expiration date</param>
		/// <returns></returns>
		internal static int GetExpirationDate(System.IntPtr licHandle,
			out uint expDate)
		{
			if(Is64)
				return BeltaliaLM64.GetExpirationDate(licHandle, out expDate);
			else
				return BeltaliaLM32.GetExpirationDate(licHandle, out expDate);
		}

		/// <summary>
		/// GetNicCompID
		/// </summary>
		/// <param name="data">license data</param>
		/// <returns></returns>
		internal static int GetNicCompID(System.IntPtr data)
		{
			if(Is64)
				return BeltaliaLM64.GetNicCompID(data);
			else
				return BeltaliaLM32.GetNicCompID(data);
		}

		/// <summary>
		/// GetDiskCompID
		/// </summary>
		/// <param name="data">license data</param>
		/// <returns></returns>
		internal static int GetDiskCompID(System.IntPtr data)
		{
			if(Is64)
				return BeltaliaLM64.GetDiskCompID(data);
			else
				return BeltaliaLM32.GetDiskCompID(data);
		}

		/// <summary>
		/// zpp_valdate
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <returns></returns>
		internal static int zpp_valdate(System.IntPtr licHandle)
		{
			if(Is64)
				return BeltaliaLM64.zpp_valdate(licHandle);
			else
				return BeltaliaLM32.zpp_valdate(licHandle);
		}

		/// <summary>
		/// zpp_expired
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <returns></returns>
		internal static int zpp_expired(System.IntPtr licHandle)
		{
			if(Is64)
				return BeltaliaLM64.zpp_expired(licHandle);
			else
				return BeltaliaLM32.zpp_expired(licHandle);
		}

		/// <summary>
		/// zpp_update
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <param name="flag">flag</param>
		/// <returns></returns>
		internal static int zpp_update(System.IntPtr licHandle, int flag)
		{
			if(Is64)
				return BeltaliaLM64.zpp_update(licHandle, flag);
			else
				return BeltaliaLM32.zpp_update(licHandle, flag);
		}

		/// <summary>
		/// zpp_bittest
		/// </summary>
		/// <param name="bitField"></param>
		/// <param name="bitNumber"></param>
		/// <returns></returns>
		internal static int zpp_bittest(uint bitField, int bitNumber)
		{
			if(Is64)
				return BeltaliaLM64.zpp_bittest(bitField, bitNumber);
			else
				return BeltaliaLM32.zpp_bittest(bitField, bitNumber);
		}


		/// <summary>
		/// Checks for the presense of a bit
		/// </summary>
		/// <param name="bits">bits</param>
		/// <param name="bitNumber">Correct BELTALIA_Feature or X9_Feature
		/// or ItemCount_Feature
		/// </param>
		/// <see>BELTALIA_Feature</see>
		/// <see>X9_Feature</see>
		/// <see>ItemCount_Feature</see>
		/// <returns>bool</returns>
		internal static bool HasFeature(uint bits, int bitNumber)
		{
			// True only when the native bit test returns exactly 1; any other value, including
			// error codes, counts as the feature being absent.
			return 1 == zpp_bittest(bits,bitNumber);
		}

		/// <summary>
		/// Same test as HasFeature, kept under a product-specific name; the enum value is passed
		/// through as the bit number.
		/// </summary>
		internal static bool HasBeltaliaLibFeature(uint bits, BELTALIA_Feature bitNumber)
		{
			return 1 == zpp_bittest(bits,(int)bitNumber);
		}

		internal static bool HasFeature(uint bits, BELTALIA_Feature bitNumber)
		{
			return 1 == zpp_bittest(bits,(int)bitNumber);
		}

		internal static bool HasX9LibFeature(uint bits, X9_Feature bitNumber)
		{
			return 1 == zpp_bittest(bits,(int)bitNumber);
		}

		internal static bool HasFeature(uint bits, X9_Feature bitNumber)
		{
			return 1 == zpp_bittest(bits,(int)bitNumber);
		}

		internal static bool HasFeature(uint bits, ItemCount_Feature bitNumber)
		{
			return 1 == zpp_bittest(bits,(int)bitNumber);
		}

		/// <summary>
		/// GetErrorText
		/// </summary>
		/// <param name="number">error message number</param>
		/// <param name="buffer">buffer for error message</param>
		/// <returns></returns>
		internal static int GetErrorText(int number, StringBuilder buffer)
		{
			if(Is64)
				return BeltaliaLM64.GetErrorText(number, buffer);
			else
				return BeltaliaLM32.GetErrorText(number, buffer);
		}

		//====== license server====== 

		/// <summary>
		/// IsServerLicense
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static int IsServerLicense(System.IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.IsServerLicense(hLicenseFile);
			else
				return BeltaliaLM32.IsServerLicense(hLicenseFile); 
		}

		/// <summary>
		/// CloseLicenseUser
		/// </summary>
		/// <param name="hLicenseUser">license user handle</param>
		/// <returns></returns>
		internal static int CloseLicenseUser(ref System.IntPtr hLicenseUser)
		{
			if(Is64)
				return BeltaliaLM64.CloseLicenseUser(ref hLicenseUser);
			else
				return BeltaliaLM32.CloseLicenseUser(ref hLicenseUser);
		}

		/// <summary>
		/// IsUserLicenseActive
		/// </summary>
		/// <param name="hLicenseUser">license user handle</param>
		/// <returns></returns>
		internal static int IsUserLicenseActive(ref System.IntPtr hLicenseUser)
		{
			if(Is64)
				return BeltaliaLM64.IsUserLicenseActive(ref hLicenseUser);
			else
				return BeltaliaLM32.IsUserLicenseActive(ref hLicenseUser);
		}

		/// <summary>
		/// OpenLicenseExOld
		/// </summary>
		/// <param name="nProductCode">product code</param>
		/// <param name="eType">type of license</param>
		/// <param name="bIsTemporary">is temporary</param>
		/// <param name="bAllowVM">allow virtual machine</param>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="hLicenseUser">license user handle</param>
		/// <returns></returns>
		internal static int OpenLicenseExOld(int nProductCode, LicenseType eType,
			int bIsTemporary, int bAllowVM, out System.IntPtr hLicenseFile, out System.IntPtr hLicenseUser)
		{
			if(Is64)
				return BeltaliaLM64.OpenLicenseExOld(nProductCode, eType, bIsTemporary, bAllowVM,
					out hLicenseFile, out hLicenseUser);
			else
				return BeltaliaLM32.OpenLicenseExOld(nProductCode, eType, bIsTemporary, bAllowVM,
					out hLicenseFile, out hLicenseUser);
		}

		/// <summary>
		/// GetRoamingUserCounts
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="product">product code</param>
		/// <param name="bIsTemporary">is temporary</param>
		/// <param name="nAvailable">availalbe</param>
		/// <param name="nUsed">used</param>
		/// <returns></returns>
		internal static int GetRoamingUserCounts(System.IntPtr hLicenseFile, int product,
			int bIsTemporary, out int nAvailable, out int nUsed)
		{
			if(Is64)
				return BeltaliaLM64.GetRoamingUserCounts(hLicenseFile, product, bIsTemporary, 
					out nAvailable, out nUsed);
			else
				return BeltaliaLM32.GetRoamingUserCounts(hLicenseFile, product, bIsTemporary, 
					out nAvailable, out nUsed);
		}

		/// <summary>
		/// CloseLicenseFile
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static int CloseLicenseFile(System.IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.CloseLicenseFile(hLicenseFile);
			else
				return BeltaliaLM32.CloseLicenseFile(hLicenseFile);
		}

		/// <summary>
		/// GetServerPath
		/// </summary>
		/// <param name="serverPath">server path</param>
		/// <returns></returns>
		internal static int GetServerPath(StringBuilder serverPath)
		{
			if(Is64)
				return BeltaliaLM64.GetServerPath(serverPath);
			else
				return BeltaliaLM32.GetServerPath(serverPath); 
		}

		/// <summary>
		/// GetServerPath 2
		/// </summary>
		/// <param name="serverPath">server path</param>
		/// <returns></returns>
		internal static int GetServerPath2(StringBuilder serverPath)
		{
			if(Is64)
				return BeltaliaLM64.GetServerPath2(serverPath);
			else
				return BeltaliaLM32.GetServerPath2(serverPath); 
		}

		/// <summary>
		/// SetServerPath
		/// </summary>
		/// <param name="serverPath">server path</param>
		/// <returns></returns>
		internal static int SetServerPath(string serverPath)
		{
			if(Is64)
				return BeltaliaLM64.SetServerPath(serverPath);
			else
				return BeltaliaLM32.SetServerPath(serverPath);  
		}

		/// <summary>
		/// SetServerPath 2
		/// </summary>
		/// <param name="serverPath">server path</param>
		/// <returns></returns>
		internal static int SetServerPath2(string serverPath)
		{
			if(Is64)
				return BeltaliaLM64.SetServerPath2(serverPath);
			else
				return BeltaliaLM32.SetServerPath2(serverPath);   
		}

		/// <summary>
		/// SetDistributedLicenseFolders
		/// </summary>
		/// <param name="primaryFolder">the primary folder</param>
		/// <param name="secondaryFolder">the secondary folder</param>
		/// <returns></returns>
		internal static int SetDistributedLicenseFolders(string primaryFolder, string secondaryFolder)
		{
			if(Is64)
				return BeltaliaLM64.SetDistributedLicenseFolders(primaryFolder, secondaryFolder);
			else
				return BeltaliaLM32.SetDistributedLicenseFolders(primaryFolder, secondaryFolder); 
		}

		/// <summary>
		/// CopyLicenseToFile
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="filename">file name</param>
		/// <returns></returns>
		internal static int CopyLicenseToFile(System.IntPtr hLicenseFile, string filename)
		{
			if(Is64)
				return BeltaliaLM64.CopyLicenseToFile(hLicenseFile, filename);
			else
				return BeltaliaLM32.CopyLicenseToFile(hLicenseFile, filename);  
		}

		/// <summary>
		/// ValidateMachine
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="nAllowVM">allow virtual machine</param>
		/// <returns></returns>
		internal static int ValidateMachine(System.IntPtr hLicenseFile, int nAllowVM)
		{
			if(Is64)
				return BeltaliaLM64.ValidateMachine(hLicenseFile, nAllowVM);
			else
				return BeltaliaLM32.ValidateMachine(hLicenseFile, nAllowVM);  
		}

		/// <summary>
		/// SetExpirationDate
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="month_hours">month hours</param>
		/// <param name="day_minutes">day minutes</param>
		/// <param name="year_secs">year seconds</param>
		/// <returns></returns>
		internal static int SetExpirationDate(System.IntPtr hLicenseFile,
			int month_hours, int day_minutes, int year_secs)
		{
			if(Is64)
				return BeltaliaLM64.SetExpirationDate(hLicenseFile, month_hours, day_minutes, year_secs);
			else
				return BeltaliaLM32.SetExpirationDate(hLicenseFile, month_hours, day_minutes, year_secs);  
		}

		/// <summary>
		/// IsUNCRequired
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static int IsUNCRequired(System.IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.IsUNCRequired(hLicenseFile);
			else
				return BeltaliaLM32.IsUNCRequired(hLicenseFile);  
		}

		/// <summary>
		/// GetVersion
		/// </summary>
		/// <param name="version">version string return</param>
		/// <returns></returns>
		internal static int GetVersion(StringBuilder version)
		{
			if(Is64)
				return BeltaliaLM64.GetVersion(version);
			else
				return BeltaliaLM32.GetVersion(version);  

		}

		/// <summary>
		/// IsRoamingLicense
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static int IsRoamingLicense(System.IntPtr hLicenseFile)
		{
		
			if(Is64)
				return BeltaliaLM64.IsRoamingLicense(hLicenseFile);
			else
				return BeltaliaLM32.IsRoamingLicense(hLicenseFile);  
		}

		/// <summary>
		/// ValidateExpirationDate
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static int ValidateExpirationDate(System.IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.ValidateExpirationDate(hLicenseFile);
			else
				return BeltaliaLM32.ValidateExpirationDate(hLicenseFile);  
		}

		/// <summary>
		/// zpp_bitset
		/// </summary>
		/// <param name="bit_field"></param>
		/// <param name="bit_number"></param>
		/// <returns></returns>
		internal static int zpp_bitset(ref uint bit_field, int bit_number)
		{
			if(Is64)
				return BeltaliaLM64.zpp_bitset(ref bit_field, bit_number);
			else
				return BeltaliaLM32.zpp_bitset(ref bit_field, bit_number);  
		}

		/// <summary>
		/// SetDirDateTime
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="year">year</param>
		/// <param name="month">month</param>
		/// <param name="day">day</param>
		/// <param name="hour">hour</param>
		/// <param name="min">minute</param>
		/// <param name="sec">second</param>
		/// <returns></returns>
		internal static int SetDirDateTime(System.IntPtr hLicenseFile, 
			int year, int month, int day, int hour, int min, int sec)
		{
			if(Is64)
				return BeltaliaLM64.SetDirDateTime(hLicenseFile, 
					year, month, day, hour, min, sec);
			else
				return BeltaliaLM32.SetDirDateTime(hLicenseFile, 
					year, month, day, hour, min, sec);  
		}

		/// <summary>
		/// GetDirDateTime 2
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="year">year</param>
		/// <param name="month">month</param>
		/// <param name="day">day</param>
		/// <param name="hour">hour</param>
		/// <param name="min">minute</param>
		/// <param name="sec">second</param>
		/// <returns></returns>
		internal static int GetDirDateTime2(System.IntPtr hLicenseFile, 
			out int year, out int month, out int day, out int hour, out int min, out int sec)
		{
			if(Is64)
				return BeltaliaLM64.GetDirDateTime2(hLicenseFile, 
					out year, out month, out day, out hour, out min, out sec);
			else
				return BeltaliaLM32.GetDirDateTime2(hLicenseFile, 
					out year, out month, out day, out hour, out min, out sec);  
		}

		/// <summary>
		/// ValidateDirectoryDate
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static int ValidateDirectoryDate(System.IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.ValidateDirectoryDate(hLicenseFile);
			else
				return BeltaliaLM32.ValidateDirectoryDate(hLicenseFile);  
		}

		/// <summary>
		/// OpenLicenseInRegistryEx
		/// </summary>
		/// <param name="nProductCode">product code</param>
		/// <param name="bIsTemporary">is tempoarary</param>
		/// <param name="hLicenseFile">license file</param>
		/// <returns></returns>
		internal static int OpenLicenseInRegistryEx(int nProductCode, int bIsTemporary,
			out System.IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.OpenLicenseInRegistryEx(nProductCode, bIsTemporary,
					out hLicenseFile);
			else
				return BeltaliaLM32.OpenLicenseInRegistryEx(nProductCode, bIsTemporary,
					out hLicenseFile); 
		}

		/// <summary>
		/// GetRoamFilename
		/// </summary>
		/// <param name="sbFullPath">file path</param>
		/// <param name="nTemporary">is temporary</param>
		/// <param name="strServerPath">server path</param>
		/// <param name="nProductCode">product code</param>
		/// <returns></returns>
		internal static int GetRoamFilename(StringBuilder sbFullPath, int nTemporary,
			string strServerPath, int nProductCode)
		{
			if(Is64)
				return BeltaliaLM64.GetRoamFilename(sbFullPath, nTemporary,
					strServerPath, nProductCode);
			else
				return BeltaliaLM32.GetRoamFilename(sbFullPath, nTemporary,
					strServerPath, nProductCode); 
		}

		/// <summary>
		/// IsLSLicense
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static int IsLSLicense(System.IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.IsLSLicense(hLicenseFile);
			else
				return BeltaliaLM32.IsLSLicense(hLicenseFile); 
		}

		/// <summary>
		/// IsLSVirtualAllowed
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static int IsLSVirtualAllowed(System.IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.IsLSVirtualAllowed(hLicenseFile);
			else
				return BeltaliaLM32.IsLSVirtualAllowed(hLicenseFile); 
		}

		/// <summary>
		/// LMIsVirtualMachine
		/// </summary>
		/// <returns></returns>
		internal static int LMIsVirtualMachine()
		{
			if(Is64)
				return BeltaliaLM64.LMIsVirtualMachine();
			else
				return BeltaliaLM32.LMIsVirtualMachine(); 
		}

		/// <summary>
		/// GetLastUsedDateTime
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="year">year</param>
		/// <param name="month">month</param>
		/// <param name="day">day</param>
		/// <param name="hour">hour</param>
		/// <param name="min">minute</param>
		/// <param name="sec">second</param>
		/// <returns></returns>
		internal static int GetLastUsedDateTime(System.IntPtr hLicenseFile, out int year,
			out int month, out int day, out int hour, out int min, out int sec)
		{
			if(Is64)
				return BeltaliaLM64.GetLastUsedDateTime(hLicenseFile, 
					out year, out month, out day, out hour, out min, out sec); 
			else
				return BeltaliaLM32.GetLastUsedDateTime(hLicenseFile, 
					out year, out month, out day, out hour, out min, out sec); 
		}

		/// <summary>
		/// GetExpirationDate 2
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="year">year</param>
		/// <param name="month">month</param>
		/// <param name="day">day</param>
		/// <returns></returns>
		internal static int GetExpirationDate2(System.IntPtr hLicenseFile,
			out int year, out int month, out int day)
		{
			if(Is64)
				return BeltaliaLM64.GetExpirationDate2(hLicenseFile, 
					out year, out month, out day);
			else
				return BeltaliaLM32.GetExpirationDate2(hLicenseFile, 
					out year, out month, out day); 
		}

		/// <summary>
		/// OpenLicenseExPrivate
		/// </summary>
		/// <param name="options">license options</param>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="hLicenseUser">license user handle</param>
		/// <returns>error code</returns>
		internal static int OpenLicenseExPrivate(LMOpenOptions options,
			out System.IntPtr hLicenseFile, out System.IntPtr hLicenseUser)
		{
			if(Is64)
				return BeltaliaLM64.OpenLicenseExPrivate(options,
					out hLicenseFile, out hLicenseUser);
			else
				return BeltaliaLM32.OpenLicenseExPrivate(options,
					out hLicenseFile, out hLicenseUser);
		}

		/// <summary>
		/// OpenLicenseExPrivate 2020
		/// </summary>
		/// <param name="options">license options</param>
		/// <param name="primaryLicense">the primary license</param>
		/// <param name="secondaryLicense">the secondary license</param>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="hLicenseUser">license user handle</param>
		/// <returns>error code</returns>
		internal static int OpenLicenseExPrivate(LMOpenOptions options,
			string primaryLicense, string secondaryLicense,
			out System.IntPtr hLicenseFile, out System.IntPtr hLicenseUser)
		{
			if(Is64)
				return BeltaliaLM64.OpenLicense2020Private(options,
					primaryLicense, secondaryLicense,
					out hLicenseFile, out hLicenseUser);
			else
				return BeltaliaLM32.OpenLicense2020Private(options,
					primaryLicense, secondaryLicense,
					out hLicenseFile, out hLicenseUser);
		}

		/// <summary>
		/// InitOpenOptions
		/// </summary>
		/// <param name="options">license options</param>
		/// <returns>error code</returns>
		internal static int InitOpenOptions(out LMOpenOptions options)
		{
			if(Is64)
				return BeltaliaLM64.InitOpenOptions(out options);
			else
				return BeltaliaLM32.InitOpenOptions(out options);
		}

		/// <summary>
		/// AMPSQL_IsEnabled
		/// </summary>
		/// <returns>int</returns>
		public static int AMPSQL_IsEnabled()
		{
			// Always reports enabled without calling into the native library.
			return (int)1;
		}

		/// <summary>
		/// LicServer_IsLicenseServer
		/// </summary>
		/// <returns>bool</returns>
		internal static bool LicServer_IsLicenseServer()
		{
			if(Is64)
				return BeltaliaLM64.LicServer_IsLicenseServer();
			else
				return BeltaliaLM32.LicServer_IsLicenseServer();
		}

		/// <summary>
		/// LicServer_GetNumUsersAllowed
		/// </summary>
		/// <returns>number of users allowed</returns>
		internal static int LicServer_GetNumUsersAllowed()
		{
			if(Is64)
				return BeltaliaLM64.LicServer_GetNumUsersAllowed();
			else
				return BeltaliaLM32.LicServer_GetNumUsersAllowed();
		}

		/// <summary>
		/// SetServerPathForAdmin
		/// </summary>
		/// <param name="serverPath">server path</param>
		/// <returns>error code</returns>
		internal static int SetServerPathForAdmin(string serverPath)
		{
			if(Is64)
				return BeltaliaLM64.SetServerPathForAdmin(serverPath);
			else
				return BeltaliaLM32.SetServerPathForAdmin(serverPath);
		}

		/// <summary>
		/// LMGetLicMgrLastModified
		/// </summary>
		/// <param name="YYYYMMDD">year month day</param>
		/// <param name="HHMM">hour minute</param>
		/// <returns>error code</returns>
		internal static int LMGetLicMgrLastModified(out int YYYYMMDD, out int HHMM)
		{
			if(Is64)
				return BeltaliaLM64.LMGetLicMgrLastModified(out YYYYMMDD, out HHMM);
			else
				return BeltaliaLM32.LMGetLicMgrLastModified(out YYYYMMDD, out HHMM);
		}

		/// <summary>
		/// LicServer_Reset
		/// </summary>
		internal static void LicServer_Reset()
		{
			if(Is64)
				BeltaliaLM64.LicServer_Reset();
			else
				BeltaliaLM32.LicServer_Reset();
		}

		/// <summary>
		/// See if roaming is allowed for this license
		/// </summary>
		/// <param name="nProduct">nProduct</param>
		/// <returns>bool</returns>
		internal static bool IsRoamable(LicProductCode nProduct)
		{
			// Any nonzero native result means roamable.
			int c = 0;

			if(Is64)
				c = BeltaliaLM64.IsRoamable((int)nProduct);
			else
				c = BeltaliaLM32.IsRoamable((int)nProduct);

			return (0 != c);
		}

		/// <summary>
		/// BELTALIA_Features
		/// </summary>
		/// <param name="nProduct">licensed products</param>
		/// <returns>product features</returns>
		internal static uint BELTALIA_Features(LicProductCode nProduct)
		{
			uint c = 0;

			if(Is64)
				c = BeltaliaLM64.BELTALIA_Features((int)nProduct);
			else
				c =	BeltaliaLM32.BELTALIA_Features((int)nProduct);

			return c;
		}

		/// <summary>
		/// BELTALIA_Customer
		/// </summary>
		/// <param name="nProduct">licensed product</param>
		/// <returns>customer's name</returns>
		internal static string BELTALIA_Customer(LicProductCode nProduct)
		{
			IntPtr c = IntPtr.Zero;

			if(Is64)
				c = BeltaliaLM64.BELTALIA_Customer((int)nProduct);
			else
				c =	BeltaliaLM32.BELTALIA_Customer((int)nProduct);
			// The native side owns the returned ANSI string; it is copied into a managed string
			// here. A zero pointer gives null.
			return Marshal.PtrToStringAnsi(c);
		}

		/// <summary>
		/// GetDirDateTime
		/// </summary>
		/// <param name="hLicenseFile">licence file handle</param>
		/// <returns>DirDateTime</returns>
		internal static System.DateTime GetDirDateTime(IntPtr hLicenseFile)
		{
			// On failure this stays default(DateTime), 0001-01-01 00:00:00, so callers cannot tell
			// a failed read from a real value without checking for that.
			System.DateTime dt = new System.DateTime();
			int year, month, day, hour, min, sec;

			if(GetDirDateTime2(hLicenseFile, out year, out month, out day,
				out hour, out min, out sec) == (int)BeltaliaLM.Success)
			{
				// DateTime's constructor throws ArgumentOutOfRangeException if the native side
				// reports an out-of-range part, for example month 0.
				dt = new DateTime(year, month, day, hour, min, sec);
			}
			return dt;
		}

		/// <summary>
		/// SetDirDateTime
		/// </summary>
		/// <param name="hLicenseFile">licence file handle</param>
		/// <param name="dt">datetime</param>
		/// <returns></returns>
		internal static int SetDirDateTime(IntPtr hLicenseFile, DateTime dt)
		{
			// Each part is narrowed through short before widening back to int. Every DateTime
			// component fits in a short (year at most 9999), so the values pass through unchanged.
			return SetDirDateTime(hLicenseFile,
				(int)(short)dt.Year, (int)(short)dt.Month, (int)(short)dt.Day,
				(int)(short)dt.Hour, (int)(short)dt.Minute, (int)(short)dt.Second);
		}

		/// <summary>
		/// Returns the error text associated with the error number
		/// </summary>
		/// <param name="error">the error number</param>
		/// <returns></returns>
		internal static string GetErrorText(int error)
		{
			// The buffer holds 256 characters, one more than MaxErrorTextLength, to leave room for
			// the terminator.
			StringBuilder text = new StringBuilder(256);
			GetErrorText(error, text);
			return text.ToString();
		}

		/// <summary>
		/// GetErrorText
		/// </summary>
		/// <returns>error text</returns>
		internal static string GetErrorText()
		{
			// Uses the native library's last-error code, so call this straight after the failing
			// call, before another native call replaces it.
			return GetErrorText(LMGetLastError());
		}

		/// <summary>
		/// This method returns the version of BeltaliaLM.dll
		/// </summary>
		/// <returns></returns>
		internal static string GetVersion()
		{
			StringBuilder version = new StringBuilder(128);

			if (GetVersion(version) != (int)Success)
			{
				// The exception text comes from the native last error, not from the return code of
				// GetVersion.
				throw new BeltaliaLMException();
			}

			return version.ToString();
		}

		/// <summary>
		/// GetServerPath
		/// </summary>
		/// <returns>server path</returns>
		internal static string GetServerPath()
		{
			StringBuilder serverPath = new StringBuilder(256);

			if (GetServerPath(serverPath) != (int)Success)
			{
				throw new BeltaliaLMException();
			}

			return serverPath.ToString();
		}

		/// <summary>
		/// GetServerPath
		/// </summary>
		/// <param name="bTrimLastSlash">trim last slash</param>
		/// <returns>server path</returns>
		internal static string GetServerPath(bool bTrimLastSlash)
		{
			string path = GetServerPath();

			// Removes one trailing backslash, whatever bTrimLastSlash is set to; for example
			// "C:\Lic\" becomes "C:\Lic". An empty path stays empty.
			if(path.EndsWith(@"\"))
				path = path.Remove(path.Length-1);

			return path;
		}

		/// <summary>
		/// GetServerPath 2
		/// </summary>
		/// <returns>server path</returns>
		internal static string GetServerPath2()
		{
			StringBuilder serverPath = new StringBuilder(256);

			if (GetServerPath2(serverPath) != (int)Success)
			{
				throw new BeltaliaLMException();
			}

			return serverPath.ToString();
		}

		/// <summary>
		/// GetServerPath 2
		/// </summary>
		/// <param name="bTrimLastSlash">trim last slash</param>
		/// <returns>server path</returns>
		internal static string GetServerPath2(bool bTrimLastSlash)
		{
			string path = GetServerPath2();

			// Removes one trailing backslash in the same way as GetServerPath(bool), ignoring the
			// flag.
			if(path.EndsWith(@"\"))
				path = path.Remove(path.Length-1);

			return path;
		}

		/// <summary>
		/// OpenLicenseInRegistryEx
		/// </summary>
		/// <param name="nProductCode">product code</param>
		/// <param name="bTemporary">is temporary</param>
		/// <returns>license pointer</returns>
		internal static IntPtr OpenLicenseInRegistryEx(int nProductCode,
			bool bTemporary)
		{
			IntPtr hLicenseFile = IntPtr.Zero;
			// The native call expects 1 for true and 0 for false.
			int temporary = Convert.ToInt32(bTemporary);

			if (OpenLicenseInRegistryEx(nProductCode, temporary, out hLicenseFile) != (int)Success)
			{
				throw new BeltaliaLMException();
			}

			return hLicenseFile;
		}

		/// <summary>
		/// OpenLicenseEx
		/// </summary>
		/// <param name="options">options</param>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="hLicenseUser">license user handle</param>
		/// <returns>error code</returns>
		internal static int OpenLicenseEx(LMOpenOptions options,
			out IntPtr hLicenseFile, out IntPtr hLicenseUser)
		{
			// The handles are zeroed first so that they hold a defined value whatever the native
			// call writes on failure.
			hLicenseFile = IntPtr.Zero;
			hLicenseUser = IntPtr.Zero;
			int rc = OpenLicenseExPrivate(options,
				out hLicenseFile, out hLicenseUser);
			// Code 1014 becomes an exception with an access message. Every other code, including
			// failures, is returned for the caller to handle.
			if(1014 == rc)
				throw new Exception("Cannot open the license.  The user probably does not have propper access to the registry.");
			return rc;
		}

		/// <summary>
		/// GetRoamFilename
		/// </summary>
		/// <param name="strServerPath">server path</param>
		/// <param name="bTemporary">is temporary</param>
		/// <param name="nProductCode">product code</param>
		/// <returns></returns>
		internal static string GetRoamFilename(string strServerPath, bool bTemporary,
			int nProductCode)
		{
			StringBuilder fullpath = new StringBuilder(255);
			int iTemporary = Convert.ToInt32(bTemporary);

			if (GetRoamFilename(fullpath, iTemporary,
				strServerPath, nProductCode) != (int)Success)
			{
				throw new BeltaliaLMException();
			}

			return fullpath.ToString();
		}

		/// <summary>
		/// GetLastUsedDateTime
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns>DateTime</returns>
		internal static DateTime GetLastUsedDateTime(IntPtr hLicenseFile)
		{
			int year, month, day, hour, min, sec;

			if (GetLastUsedDateTime(hLicenseFile, out year, out month, out day,
				out hour, out min, out sec) != (int)Success)
			{
				throw new BeltaliaLMException();
			}

			// Throws if the native side reports date parts that are not a valid date.
			return new DateTime(year, month, day, hour, min, sec);
		}

		/// <summary>
		/// GetExpirationDate
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns>DateTime</returns>
		internal static DateTime GetExpirationDate(IntPtr hLicenseFile)
		{
			int year, month, day;

			if (GetExpirationDate2(hLicenseFile, out year, out month, out day) != (int)Success)
			{
				throw new BeltaliaLMException();
			}

			return new DateTime(year, month, day);
		}

		/// <summary>
		/// IsRetryError
		/// </summary>
		/// <param name="rc">return code</param>
		/// <returns>bool</returns>
		private static bool IsRetryError(int rc)
		{
			bool bRetry = false;

			// Only return code 18 counts as transient; every other failure stops the retry loops
			// that use this check at once.
			if(18 == rc)
				bRetry = true;

			return bRetry;
		}

		/// <summary>
		/// SleepForRetry
		/// </summary>
		private static void SleepForRetry()
		{
			Thread.Sleep(RetrySleep);
		}

		/// <summary>
		/// OpenLicenseFileRetry
		/// </summary>
		/// <param name="filename">file name</param>
		/// <param name="handle">handle</param>
		/// <param name="sContext">context</param>
		/// <returns></returns>
		internal static int OpenLicenseFileRetry(string filename, out IntPtr handle, string sContext)
		{
			// With NumRetries at 0 the loop would not run, and Success would be returned without
			// opening anything.
			int rc = BeltaliaLM.Success;
			handle = IntPtr.Zero;

			for(int i=0; i<NumRetries; i++)
			{
				rc = BeltaliaLM.OpenLicenseFile(filename, out handle);

				if(rc == BeltaliaLM.Success)
				{
					break;
				}
				else
				{
					// Sleeps only on the retryable code. Any other failure breaks at once and
					// returns that code with whatever handle the last attempt left.
					if(BeltaliaLM.IsRetryError(rc))
						SleepForRetry();
					else
						break;
				}
			}

			return rc;
		}

		/// <summary>
		/// CloseLicenseFile
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <param name="sContext">context</param>
		/// <returns></returns>
		internal static int CloseLicenseFile(ref IntPtr licHandle, string sContext)
		{
			int rc = BeltaliaLM.Success;

			// Unlike the open retry, this retries on every failure code, so a failure that keeps
			// repeating always costs the full 10 attempts and sleeps.
			for(int i=0; i<NumRetries; i++)
			{
				rc = BeltaliaLM.CloseLicense(licHandle);

				if(rc == BeltaliaLM.Success)
				{
					break;
				}
				else
				{
					SleepForRetry();
				}
			}

			// The handle is cleared only after a successful close; on failure the caller still
			// holds the handle and owns it.
			if(rc == BeltaliaLM.Success)
				licHandle = IntPtr.Zero;

			return rc;
		}

		/// <summary>
		/// CopyLicenseToFileRetry
		/// </summary>
		/// <param name="hLicenseFile">license file</param>
		/// <param name="filename">file name</param>
		/// <param name="sContext">context</param>
		/// <returns></returns>
		internal static int CopyLicenseToFileRetry(IntPtr hLicenseFile, string filename, string sContext)
		{
			int rc = BeltaliaLM.Success;

			// Retries on every failure code, not only the retryable one, and sleeps after the
			// final failed attempt as well.
			for(int i=0; i<NumRetries; i++)
			{
				rc = BeltaliaLM.CopyLicenseToFile(hLicenseFile, filename);

				if(rc == BeltaliaLM.Success)
				{
					break;
				}
				else
				{
					SleepForRetry();
				}
			}

			return rc;
		}

		/// <summary>
		/// SetExpirationDateRetry
		/// </summary>
		/// <param name="hLicenseFile">license file</param>
		/// <param name="month_hours">month hours</param>
		/// <param name="day_minutes">day minutes</param>
		/// <param name="year_secs">year seconds</param>
		/// <param name="sContext">context</param>
		/// <returns></returns>
		internal static int SetExpirationDateRetry(IntPtr hLicenseFile,
			int month_hours, int day_minutes, int year_secs, string sContext)
		{
			int rc = BeltaliaLM.Success;

			for(int i=0; i<NumRetries; i++)
			{
				// Stops at the first failure that is not retryable and returns that native code.
				rc = BeltaliaLM.SetExpirationDate(hLicenseFile,
					month_hours, day_minutes, year_secs);

				if(rc == BeltaliaLM.Success)
				{
					break;
				}
				else
				{
					if(BeltaliaLM.IsRetryError(rc))
						SleepForRetry();
					else
						break;
				}
			}

			return rc;
		}

		/// <summary>
		/// XferStringDataRetry
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <param name="mode">mode</param>
		/// <param name="index">index</param>
		/// <param name="data">data</param>
		/// <param name="sContext">context</param>
		/// <returns></returns>
		internal static int XferStringDataRetry(IntPtr licHandle, uint mode, uint index,
			StringBuilder data, string sContext)
		{
			int rc = BeltaliaLM.Success;

			for(int i=0; i<NumRetries; i++)
			{
				// The same StringBuilder is passed to every attempt, so a failed attempt can leave
				// partial content that the next attempt writes over.
				rc = BeltaliaLM.XferStringData(licHandle, mode, index, data);

				if(rc == BeltaliaLM.Success)
				{
					break;
				}
				else
				{
					if(BeltaliaLM.IsRetryError(rc))
						SleepForRetry();
					else
						break;
				}
			}

			return rc;
		}

		/// <summary>
		/// SetDirDateTimeRetry
		/// </summary>
		/// <param name="hLicenseFile">license file</param>
		/// <param name="dt">date time</param>
		/// <param name="sContext">context</param>
		/// <returns></returns>
		internal static int SetDirDateTimeRetry(IntPtr hLicenseFile, System.DateTime dt, string sContext)
		{
			int rc = BeltaliaLM.Success;

			for(int i=0; i<NumRetries; i++)
			{
				// Each attempt goes through the DateTime overload, which splits dt into its parts
				// again.
				rc = BeltaliaLM.SetDirDateTime(hLicenseFile, dt);

				if(rc == BeltaliaLM.Success)
				{
					break;
				}
				else
				{
					if(BeltaliaLM.IsRetryError(rc))
						SleepForRetry();
					else
						break;
				}
			}

			return rc;
		}

		/// <summary>
		/// XferNumericDataRetry
		/// </summary>
		/// <param name="licHandle">license handle</param>
		/// <param name="mode">mode</param>
		/// <param name="index">index</param>
		/// <param name="data">data</param>
		/// <param name="sContext">context</param>
		/// <returns></returns>
		internal static int XferNumericDataRetry(IntPtr licHandle, uint mode, uint index,
			ref uint data, string sContext)
		{
			int rc = BeltaliaLM.Success;

			for(int i=0; i<NumRetries; i++)
			{
				// data is passed by ref to every attempt, so a failed attempt can change the value
				// that the next attempt sends.
				rc = BeltaliaLM.XferNumericData(licHandle, mode, index, ref data);

				if(rc == BeltaliaLM.Success)
				{
					break;
				}
				else
				{
					if(BeltaliaLM.IsRetryError(rc))
						SleepForRetry();
					else
						break;
				}
			}

			return rc;
		}

		//======BeltaliaWebLib Enhancements======
		/// <summary>
		/// AMPWEB_IsEnabled
		/// </summary>
		/// <returns></returns>
		internal static bool AMPWEB_IsEnabled()
		{
			if(Is64)
				return BeltaliaLM64.AMPWEB_IsEnabled();
			else
				return BeltaliaLM32.AMPWEB_IsEnabled();
		}

		/// <summary>
		/// AMPWEB_CAR
		/// </summary>
		/// <returns></returns>
		internal static bool AMPWEB_CAR()
		{
			if(Is64)
				return BeltaliaLM64.AMPWEB_CAR();
			else
				return BeltaliaLM32.AMPWEB_CAR();
		}

		/// <summary>
		/// AMPWEB_Features
		/// </summary>
		/// <returns></returns>
		internal static uint AMPWEB_Features()
		{
			if(Is64)
				return BeltaliaLM64.AMPWEB_Features();
			else
				return BeltaliaLM32.AMPWEB_Features();
		}

		/// <summary>
		/// AMPWEB_Reset
		/// </summary>
		internal static void AMPWEB_Reset()
		{
			if(Is64)
				BeltaliaLM64.AMPWEB_Reset();
			else
				BeltaliaLM32.AMPWEB_Reset();
		}

		/// <summary>
		/// BeltaliaLMAuthorization
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <param name="Auth">authorization object</param>
		/// <returns></returns>
		internal static int BeltaliaLMAuthorization(IntPtr hLicenseFile, out BeltaliaLMAuthorization Auth)
		{
			if(Is64)
				return BeltaliaLM64.BeltaliaLMAuthorization(hLicenseFile, out Auth);
			else
				return BeltaliaLM32.BeltaliaLMAuthorization(hLicenseFile, out Auth);
		}

		/// <summary>
		/// IsTransferLicense
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static bool IsTransferLicense(IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.IsTransferLicense(hLicenseFile);
			else
				return BeltaliaLM32.IsTransferLicense(hLicenseFile);
		}

		/// <summary>
		/// IsInternalTemporary
		/// </summary>
		/// <param name="hLicenseFile">license file handle</param>
		/// <returns></returns>
		internal static bool IsInternalTemporary(IntPtr hLicenseFile)
		{
			if(Is64)
				return BeltaliaLM64.IsInternalTemporary(hLicenseFile);
			else
				return BeltaliaLM32.IsInternalTemporary(hLicenseFile);
		}

		/// <summary>
		/// GetStaleRoamingUserCount
		/// </summary>
		/// <param name="product">product code</param>
		/// <param name="bIsTemporary">is temporary</param>
		/// <param name="bPrimaryServer">is primary server</param>
		/// <param name="nStaleCount">stale count return</param>
		/// <returns></returns>
		internal static int GetStaleRoamingUserCount(int product, bool bIsTemporary, bool bPrimaryServer, out int nStaleCount)
		{
			if(Is64)
				return BeltaliaLM64.GetStaleRoamingUserCount(product, bIsTemporary, bPrimaryServer, out nStaleCount);
			else
				return BeltaliaLM32.GetStaleRoamingUserCount(product, bIsTemporary, bPrimaryServer, out nStaleCount);
		}

		internal static string AX9LIB_DaysLeftText()
		{
			// The native call receives capacity 256, matching the buffer. The buffer starts with
			// fallback text so that there is something to show if nothing is written over it.
			StringBuilder sb = new StringBuilder(256);
			sb.Append("See LicMgr for days remaining");
			if(Is64)
				BeltaliaLM64.AX9LIB_DaysLeftText(sb, 256);
			else
				BeltaliaLM32.AX9LIB_DaysLeftText(sb, 256);
			return sb.ToString();
		}

		internal static int AX9LIB_DaysLeft()
		{
			int ret;
			if(Is64)
				ret = BeltaliaLM64.AX9LIB_DaysLeft();
			else
				ret = BeltaliaLM32.AX9LIB_DaysLeft();
			return ret;
		}

		internal static string AMPLIB_DaysLeftText()
		{
			// Same capacity and fallback pattern as AX9LIB_DaysLeftText.
			StringBuilder sb = new StringBuilder(256);
			sb.Append("See LicMgr for days remaining");
			if(Is64)
				BeltaliaLM64.AMPLIB_DaysLeftText(sb, 256);
			else
				BeltaliaLM32.AMPLIB_DaysLeftText(sb, 256);
			return sb.ToString();
		}

		internal static int AMPLIB_DaysLeft()
		{
			int ret;
			if(Is64)
				ret = BeltaliaLM64.AMPLIB_DaysLeft();
			else
				ret = BeltaliaLM32.AMPLIB_DaysLeft();
			return ret;
		}

		/// <summary>
		/// RoamingUsersAvailable
		/// </summary>
		/// <param name="nProductCode">product code</param>
		/// <param name="isRoamingEnvironment">is roaming environment</param>
		/// <param name="available">available return value</param>
		/// <returns></returns>
		internal static int RoamingUsersAvailable(int nProductCode,
			ref bool isRoamingEnvironment, ref int available)
		{
			if(Is64)
				return BeltaliaLM64.RoamingUsersAvailable(nProductCode,
					ref isRoamingEnvironment, ref available);
			else
				return BeltaliaLM32.RoamingUsersAvailable(nProductCode,
					ref isRoamingEnvironment, ref available); 
		}

		/// <summary>
		/// RoamingUsersAvailable 2020
		/// </summary>
		/// <param name="nProductCode">product code</param>
		/// <param name="primaryLicense">the primary license</param>
		/// <param name="secondaryLicense">the secondary license</param>
		/// <param name="isRoamingEnvironment">is roaming environment</param>
		/// <param name="available">available return value</param>
		/// <returns></returns>
		internal static int RoamingUsersAvailable(int nProductCode,
			string primaryLicense, string secondaryLicense,
			ref bool isRoamingEnvironment, ref int available)
		{
			// Variant that passes explicit primary and secondary license locations to the native
			// call instead of the default lookup.
			if(Is64)
				return BeltaliaLM64.RoamingUsersAvailable2020(nProductCode,
					primaryLicense, secondaryLicense,
					ref isRoamingEnvironment, ref available);
			else
				return BeltaliaLM32.RoamingUsersAvailable2020(nProductCode,
					primaryLicense, secondaryLicense,
					ref isRoamingEnvironment, ref available);
		}


		// ItemCount
		// ======================================================
		
		/// <summary>
		/// Reset the item count even on failure
		/// </summary>
		public static void ItemCount_Reset()
		{
			// Forwards to the native reset, whose summary says it resets the item count even on
			// failure.
			if(Is64)
				BeltaliaLM64.ItemCount_Reset();
			else
				BeltaliaLM32.ItemCount_Reset();
		}

		/// <summary>
		/// Returns the number of days left on the item count license
		/// </summary>
		/// <returns>days left</returns>
		public static int ItemCount_DaysLeft()
		{
			if(Is64)
				return BeltaliaLM64.ItemCount_DaysLeft();
			else
				return BeltaliaLM32.ItemCount_DaysLeft();
		}

	}
}
#pragma warning restore IDE1006 // Naming Styles
