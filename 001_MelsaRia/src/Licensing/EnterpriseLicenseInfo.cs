using MelsaRia.Interfaces;
using MelsaRia.Internal.Licensing;
using MelsaRia.Tools;
using System.IO;
using MelsaRia.Interfaces.Entities;

namespace MelsaRia.Licensing
{
	/// <summary>
	/// Places an enterprise license file in the license server folder. All of this work happens
	/// only when the enterprise service is installed; otherwise every property keeps its default
	/// value and LicenseFileFullPath stays empty.
	/// </summary>
	public class EnterpriseLicenseInfo
	{
		/// <summary>
		/// Fallback folder, used when the license server path has never been set.
		/// </summary>
		public const string LicensesFolderDefault = @"C:\Users\Public\BELTALIALicenses";

		public string LicenseFileNameOnly { get; private set; }
		public string LicenseFileFullPath { get; } = string.Empty;
		public uint OemId { get; private set; }
		public uint OemPassword { get; private set; }
		public EnterpriseLicenseProduct EnterpriseLicenseProduct { get; private set; }

		public EnterpriseLicenseInfo(string licenseFileNameOnly, uint oemId, uint oemPassword,
			EnterpriseLicenseProduct enterpriseLicenseProduct, string originalLicensePath)
		{
			if (EnterpriseServiceChecker.IsEnterpriseServiceInstalled())
			{
				// GetServerPath below throws BeltaliaLMException if the native call fails, so
				// construction can fail after this property is set.
				LicenseFileNameOnly = licenseFileNameOnly;

				/*
				 * Get the license server path, where we are going to copy the license to.  The path can be empty
				 * if it has never been set.
				 * Redmine#98512
				 */
				var licensesPath = BeltaliaLM.GetServerPath();
				if(string.IsNullOrWhiteSpace(licensesPath))
					licensesPath = LicensesFolderDefault;

				OemId = oemId;
				OemPassword = oemPassword;
				EnterpriseLicenseProduct = enterpriseLicenseProduct;
				var sLicenseFileInLicenseServerPath = Path.Combine(licensesPath, licenseFileNameOnly);
				// An existing file in the server folder is never overwritten; the copy happens
				// only when that file is missing.
				if (!File.Exists(sLicenseFileInLicenseServerPath))
				{
					var sOriginalLicenseInCodeFolder = Path.Combine(originalLicensePath, LicenseFileNameOnly);
					// If the original file is missing too, nothing is copied, but
					// LicenseFileFullPath still points to the path where the file would be.
					if (File.Exists(sOriginalLicenseInCodeFolder))
					{
						// ensure folder exists
						if (!Directory.Exists(licensesPath))
							Directory.CreateDirectory(licensesPath);
						
						// File.Copy without overwrite throws IOException if another process
						// creates the same file between the exists check and the copy.
						File.Copy(sOriginalLicenseInCodeFolder, sLicenseFileInLicenseServerPath);
					}
				}
				LicenseFileFullPath = sLicenseFileInLicenseServerPath;
			}
		}
	}
}
