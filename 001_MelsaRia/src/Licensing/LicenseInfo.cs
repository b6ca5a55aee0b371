/*
 * Gathers the license state of the X9 library and BeltaliaLib into boolean and size properties,
 * and formats that state as display text. Construction first sets defaults. Populate then
 * optionally points both libraries and BeltaliaLM at distributed license folders and checks each
 * library's license. When a check fails and enterprise license info was supplied, Populate enables
 * that enterprise file and checks again. The check methods set the feature properties and append
 * problems to one shared StringBuilder, which becomes ErrorMessage. LicenseText is built lazily on
 * first read from those properties and from fresh library instances.
 */
using MelsaRia.Interfaces;
using MelsaRia.Interfaces.Entities;
using MelsaRia.Internal.Licensing;
using MelsaRia.Tools;
using MelsaRia.Tools.Forms;
using System.IO;
using MelsaRia.X9Lib;
using System;
using System.Text;
using LicAvailability = MelsaRia.X9Lib.LicAvailability;
using LicProductCode = MelsaRia.X9Lib.LicProductCode;

namespace MelsaRia.Licensing
{
	public class LicenseInfo
	{
		/// <summary>
		/// An empty value means the text has not been built yet.
		/// </summary>
		private string _licenseText = "";
		public bool AMPLIBOK { get; set; }
		public bool CAMERAOK { get; set; }
		public bool ICLOK { get; set; }
		public bool ICL_187 { get; set; }
		public bool MTOK { get; set; }
		public bool CAROK { get; set; }
		public bool SOBELOK { get; set; }
		public bool SORT { get; set; }
		public bool Speed1 { get; set; }
		public bool Speed2 { get; set; }
		public bool Speed3 { get; set; }
		public bool Speed4 { get; set; }
		public bool Speed5 { get; set; }
		/// <summary>
		/// Set only by a passing X9 check, to 5000, 10000 or 999999 according to the highest class
		/// licensed.
		/// </summary>
		public long ICLSIZEMAX { get; set; }
		public string ErrorMessage { get; set; }
		public string DaysLeftText { get; private set; }
		public string BeltaliaLibExpiration { get; private set; }
		public ILogger Logger { get; set; }

		/// <summary>
		/// The first read builds the text. Setting it to null or empty makes the next read rebuild
		/// it from the current properties.
		/// </summary>
		public string LicenseText
		{
			get
			{
				if (string.IsNullOrEmpty(_licenseText))
				{
					_licenseText = FormatLicenseText();
				}

				return _licenseText;
			}

			set => _licenseText = value;
		}

		/// <summary>
		/// Set to true once an enterprise file has been enabled, even if the re-check after it
		/// fails. It switches which AMPLIB section LicenseText shows.
		/// </summary>
		public bool IsEnterpriseLicense { get; private set; }
		/// <summary>
		/// These two instances are shared by Populate, the check methods and
		/// SecurityEnableAppsFile. FormatLicenseText creates its own instances.
		/// </summary>
		private readonly BeltaliaLibNetClasses.BeltaliaLibNet _beltaliaLibNet = new BeltaliaLibNetClasses.BeltaliaLibNet();
		private readonly IX9Lib _ax9Lib = new X9Lib.X9Lib();

		/// <summary>
		/// When forceAllowCar is true, CAROK ends up true whatever the license checks find.
		/// </summary>
		public LicenseInfo(ILogger log = null, bool forceAllowCar = true)
		{
			SetDefaultProperties(log, forceAllowCar);
			Populate(forceAllowCar);
		}

		public LicenseInfo(EnterpriseLicenseInfo x9LibEnterpriseLicenseInfo, EnterpriseLicenseInfo beltaliaLibEnterpriseLicenseInfo, ILogger log = null, bool forceAllowCar = true)
		{
			SetDefaultProperties(log, forceAllowCar);
			Populate(forceAllowCar, x9LibEnterpriseLicenseInfo, beltaliaLibEnterpriseLicenseInfo);
		}

		/// <summary>
		/// MTOK starts true while the other feature flags start false. ICLSIZEMAX and the Speed
		/// flags are not touched here.
		/// </summary>
		private void SetDefaultProperties(ILogger log, bool forceAllowCar = true)
		{
			AMPLIBOK = false;
			CAMERAOK = false;
			ICLOK = false;
			ICL_187 = false;
			MTOK = true;
			CAROK = forceAllowCar;
			SOBELOK = false;
			SORT = false;
			DaysLeftText = string.Empty;
			BeltaliaLibExpiration = string.Empty;
			ErrorMessage = "";

			// A null log keeps Logger as it was.
			if (log != null)
			{
				Logger = log;
			}
		}

		private void Populate(bool forceAllowCar = true, EnterpriseLicenseInfo x9LibEnterpriseLicenseInfo = null, EnterpriseLicenseInfo beltaliaLibEnterpriseLicenseInfo = null)
		{
			var errorSettingEnterpriseFolders = new StringBuilder();
			try
			{
				var overallBenchmark = new Benchmark();
				ErrorMessage = "";

				// must do before license will reflect the new distributed folder
				var setFoldersBenchmark = new Benchmark();
				// Distributed folders are applied only in an interactive session, so
				// non-interactive processes check against the default license location.
				if (Environment.UserInteractive)
				{
					// must do before license will reflect the new distributed folder
					var distributedSettings = new DistributedSettings();
					distributedSettings.Load();
					if (distributedSettings.DistributedEnabled)
					{
						_ax9Lib.RefreshLicense(distributedSettings.PrimaryFolder, distributedSettings.SecondaryFolder);
						_beltaliaLibNet.RefreshLicense(distributedSettings.PrimaryFolder, distributedSettings.SecondaryFolder);
						BeltaliaLM.SetDistributedLicenseFolders(distributedSettings.PrimaryFolder, distributedSettings.SecondaryFolder);
					}
				}

				setFoldersBenchmark.Stop();

				var x9LibBenchMark = new Benchmark();
				// A failed check appends its reason to errorSettingEnterpriseFolders. If the
				// enterprise retry succeeds, the failure text stays in ErrorMessage anyway.
				var ax9LicenseActive = CheckX9LibLicense(errorSettingEnterpriseFolders);
				// The enterprise fallback runs only when the normal license check failed and
				// enterprise info was supplied.
				if (!ax9LicenseActive && x9LibEnterpriseLicenseInfo != null)
				{
					SecurityEnableAppsFile(x9LibEnterpriseLicenseInfo);
					IsEnterpriseLicense = true;
					ax9LicenseActive = CheckX9LibLicense(errorSettingEnterpriseFolders);
				}

				x9LibBenchMark.Stop();

				var beltaliaLibBenchMark = new Benchmark();
				var amplibLicenseActive = CheckBeltaliaLibLicense(errorSettingEnterpriseFolders);
				if (!amplibLicenseActive && beltaliaLibEnterpriseLicenseInfo != null)
				{
					SecurityEnableAppsFile(beltaliaLibEnterpriseLicenseInfo);
					IsEnterpriseLicense = true;
					amplibLicenseActive = CheckBeltaliaLibLicense(errorSettingEnterpriseFolders);
				}

				beltaliaLibBenchMark.Stop();

				// CAROK is forced after the checks run, so the checks cannot clear it.
				if (forceAllowCar)
				{
					CAROK = true;
				}

				if (Logger != null)
				{
					Logger.Benchmark = $"Overall:{overallBenchmark.Duration} X9Lib:{x9LibBenchMark.Duration} Distrib:{setFoldersBenchmark.Duration} BeltaliaLib:{beltaliaLibBenchMark.Duration}";
					Logger.LogTechyMessage($"Loaded licenses: {(amplibLicenseActive ? "amplib license active" : "no amplib license")} {(ax9LicenseActive ? "x9lib license active" : "no x9lib license")} {(IsEnterpriseLicense ? "enterprise license active" : "")}");
				}
			}
			catch (Exception ex)
			{
				// An exception stops the remaining checks, for example one thrown by
				// SecurityEnableAppsFile. Its text is appended after any messages already
				// collected.
				errorSettingEnterpriseFolders.AppendFormat("Critical license error. {0}", ex.Message);
			}
			// Assigned after the try/catch, so ErrorMessage always holds the collected messages.
			// It stays empty only when every check passed.
			ErrorMessage = errorSettingEnterpriseFolders.ToString();
		}

		private string FormatLicenseText()
		{
			var beltaliaLibExpiration = string.Empty;
			var bits = 0;

			var versionText = "";
			// These variables are reused for all three version queries, so each query overwrites
			// the values from the one before.
			var versionMajor = 0;
			var versionMinor = 0;
			var versionRelease = 0;
			var versionBuild = 0;

			var text = new StringBuilder();
			try
			{
				// Errors from Populate come first, so problems appear above the version and
				// license details.
				text.Append(ErrorMessage);

				IX9Lib ax9Lib = new X9Lib.X9Lib();
				var beltaliaLibNet = new BeltaliaLibNetClasses.BeltaliaLibNet();

				text.Append("Version Information:\n");

				// X9Lib reports success as BELTALIA_NONE, while the BeltaliaLib calls below report
				// success as 0.
				if (ax9Lib.GetVersion(ref versionText, ref versionMajor, ref versionMinor, ref versionRelease, ref versionBuild) == X9Result.BELTALIA_NONE)
				{
					text.AppendFormat("X9Lib Version:{0}\n", versionText);
				}
				else
				{
					text.Append("X9Lib Version Error\n");
				}

				if (beltaliaLibNet.GetAmplibVersion(ref versionMajor, ref versionMinor, ref versionRelease, ref versionBuild) == 0)
				{
					text.AppendFormat("BeltaliaLib Version:{0}.{1}.{2}.{3}\n", versionMajor, versionMinor, versionRelease, versionBuild);
				}
				else
				{
					text.Append("BeltaliaLib Version Error\n");
				}

				if (beltaliaLibNet.GetCOMVersion(ref versionText, ref versionMajor, ref versionMinor, ref versionRelease, ref versionBuild) == 0)
				{
					text.AppendFormat("BeltaliaLib Version:{0}\n", versionText);
				}
				else
				{
					text.Append("BeltaliaLib C++ Version Error\n");
				}

				text.Append("\nLicense Information:\n");
				if (ICLOK)
				{
					text.Append("AllMyChecks has minimum AX937LIB license\n");
				}

				if (ICL_187)
				{
					text.Append("AllMyChecks is 187 enabled\n");
				}

				text.AppendFormat("Maximum ICL file size is: {0}\n", ICLSIZEMAX);

				if (AMPLIBOK)
				{
					text.Append("AllMyChecks has minimum AMPLIB license\n");
				}

				if (SOBELOK)
				{
					text.Append("AllMyChecks is SOBEL enabled\n");
				}

				if (CAMERAOK)
				{
					text.Append("AllMyChecks is Camera enabled\n");
				}

				if (SORT)
				{
					text.Append("AllMyChecks is SORT enabled\n");
				}

				if (Speed1)
				{
					text.Append("AllMyChecks has AMPLIB Speed 1\n");
				}

				if (Speed2)
				{
					text.Append("AllMyChecks has AMPLIB Speed 2\n");
				}

				if (Speed3)
				{
					text.Append("AllMyChecks has AMPLIB Speed 3\n");
				}

				if (Speed4)
				{
					text.Append("AllMyChecks has AMPLIB Speed 4\n");
				}

				if (Speed5)
				{
					text.Append("AllMyChecks has AMPLIB Speed 5\n");
				}

				if (CAROK)
				{
					text.Append("AllMyChecks is BeltaliaVerifier enabled\n");
				}

				// The initial value only satisfies the ref parameter. The call overwrites it.
				var licAvailability = LicAvailability.LOSE_INV;
				var messageText = "";
				if (ax9Lib.GetLicenseAvailability(LicProductCode.AX9LIB, ref licAvailability, ref messageText) == X9Result.BELTALIA_NONE)
				{
					text.AppendFormat("\nAX937LIB Availability\n{0}\n", messageText);
				}

				// With an enterprise license, the AMPLIB section shows the BeltaliaLib expiration
				// and raw bits. Otherwise it shows AMPLIB availability as reported by X9Lib.
				if (IsEnterpriseLicense)
				{
					if (beltaliaLibNet.GetLicenseInfo(ref beltaliaLibExpiration, ref bits) == 0)
					{
						text.AppendFormat("AMPLIB Expiration\n{0}\nAMPLIB License bits\n{1}\n", beltaliaLibExpiration, bits);
					}
				}
				else
				{
					if (ax9Lib.GetLicenseAvailability(LicProductCode.AMPLIB, ref licAvailability, ref messageText) == X9Result.BELTALIA_NONE)
					{
						text.AppendFormat("AMPLIB Availability\n{0}\n", messageText);
					}
				}

				if (IsEnterpriseLicense)
				{
					text.Append("Enterprise license\n");
				}
			}
			catch (Exception ex)
			{
				text.AppendFormat("Critical error formatting message. {0}", ex.Message);
			}

			// Every "\n" becomes "\r\n" at the end, including those inside ErrorMessage.
			return text.ToString().Replace("\n", "\r\n");
		}

		/// <summary>
		/// Enables an enterprise license file in whichever library the info names. It throws on
		/// zero OEM credentials, a missing file, a nonzero library result or an unknown product.
		/// Populate's catch turns each of these into ErrorMessage text.
		/// </summary>
		private void SecurityEnableAppsFile(EnterpriseLicenseInfo enterpriseLicenseInfo)
		{
			var oemId = enterpriseLicenseInfo.OemId;
			var oemPassword = enterpriseLicenseInfo.OemPassword;

			if (oemId == 0 || oemPassword == 0)
			{
				throw new Exception("0 not allowed for OEM ID and/or Password");
			}

			// LicenseFileNameOnly is resolved by File.Exists against the current working directory
			// unless it is rooted.
			if (!File.Exists(enterpriseLicenseInfo.LicenseFileNameOnly))
			{
				throw new ArgumentException(string.Format("The license file {0} does not exist.", enterpriseLicenseInfo.LicenseFileNameOnly));
			}

			var distributedSettings = new DistributedSettings();
			distributedSettings.Load();

			if (enterpriseLicenseInfo.EnterpriseLicenseProduct == EnterpriseLicenseProduct.X9Lib)
			{
				var result = _ax9Lib.SecurityEnableAppsFile(enterpriseLicenseInfo.LicenseFileNameOnly, 109, "Ax9Lib OEM Enterprise", oemId, oemPassword, string.Empty, string.Empty);
				if (result != X9Result.BELTALIA_NONE)
				{
					throw new InvalidOperationException(string.Format("The X9Lib enterprise license cannot be enabled. Error: {0}", result));
				}
			}
			else if (enterpriseLicenseInfo.EnterpriseLicenseProduct == EnterpriseLicenseProduct.BeltaliaLib)
			{
				var result = _beltaliaLibNet.SecurityEnableAppsFile(
					enterpriseLicenseInfo.LicenseFileNameOnly,
					106,
					"BeltaliaLib OEM Enterprise",
					oemId,
					oemPassword,
					string.Empty,
					string.Empty);

				// BeltaliaLib reports success as 0, so any other code fails the enable.
				if (result != 0)
				{
					throw new InvalidOperationException(string.Format("The BeltaliaLib enterprise license cannot be enabled. Error code: {0}", result));
				}
			}
			else
			{
				throw new ArgumentException("The enterprise product is unknown. Must be x9Lib or BeltaliaLib.");
			}
		}

		/// <summary>
		/// Passes only when GetLicenseInfo succeeds, the bits are nonzero, X937 or X9RCC is
		/// present, and at least one of Class3, Class4 or Class5 is set. Every failure path appends
		/// its reason to message.
		/// </summary>
		private bool CheckX9LibLicense(StringBuilder message)
		{
			var result = false;
			var x9LibText = "";
			var db = "";
			X9Result licReturn;
			var bits = (uint)0;

			licReturn = _ax9Lib.GetLicenseInfo(ref db, ref bits);
			// ICLOK is reset so that a re-check starts from false. ICL_187, SORT and ICLSIZEMAX
			// keep earlier values when this check fails.
			ICLOK = false;

			if (licReturn == X9Result.BELTALIA_NONE)
			{
				DaysLeftText = BeltaliaLM.AX9LIB_DaysLeftText();
				if (bits > 0)
				{
					if (BeltaliaLM.HasX9LibFeature(bits, X9_Feature.X937) || BeltaliaLM.HasX9LibFeature(bits, X9_Feature.X9RCC))
					{
						if (BeltaliaLM.HasX9LibFeature(bits, X9_Feature.Class3)
							|| BeltaliaLM.HasX9LibFeature(bits, X9_Feature.Class4)
							|| BeltaliaLM.HasX9LibFeature(bits, X9_Feature.Class5))
						{
							ICLOK = true;
							result = true;
							ICL_187 = BeltaliaLM.HasX9LibFeature(bits, X9_Feature.X9180);

							// The class tests run in ascending order, so the highest class wins.
							// For example, Class3 plus Class5 leaves ICLSIZEMAX at 999999.
							if (BeltaliaLM.HasX9LibFeature(bits, X9_Feature.Class3))
							{
								ICLSIZEMAX = 5000;
							}

							if (BeltaliaLM.HasX9LibFeature(bits, X9_Feature.Class4))
							{
								ICLSIZEMAX = 10000;
							}

							if (BeltaliaLM.HasX9LibFeature(bits, X9_Feature.Class5))
							{
								ICLSIZEMAX = 999999;
							}

							SORT = BeltaliaLM.HasX9LibFeature(bits, X9_Feature.X9SORT);
						}
						else
						{
							message.Append("AX937LIB does not have the correct license features\n");
							// Bits are written in hexadecimal to ease reading them against feature
							// positions.
							message.AppendFormat("AX937LIB license bits = {0:X}\n", bits);
						}
					}
					else
					{
						message.Append("AX937LIB does not have the correct license features\n");
						message.AppendFormat("AX937LIB license bits = {0:X}\n", bits);
					}
				}
				else
				{
					_ax9Lib.GetMessage(licReturn, ref x9LibText);
					message.AppendFormat("AX9Lib License: Get License Error {0}\n", x9LibText);
				}
			}
			else
			{
				message.Append("AX937LIB is not licensed\n");
			}

			return result;
		}

		/// <summary>
		/// A positive return from GetLicenseInfo is an error. Zero or a negative return continues
		/// to the bits test. Bits that are zero or negative count as "not licensed".
		/// </summary>
		private bool CheckBeltaliaLibLicense(StringBuilder message)
		{
			var result = false;
			var bits = 0;
			var expirationDate = "";

			// AMPLIBOK is reset, but CAMERAOK and SOBELOK change only when the feature test
			// passes.
			AMPLIBOK = false;
			var licenseError = _beltaliaLibNet.GetLicenseInfo(ref expirationDate, ref bits);

			if (licenseError > 0)
			{
				message.AppendFormat("Amplib GetLicenseEx returned with error = {0}\n", licenseError);
			}
			else if (bits > 0)
			{
				BeltaliaLibExpiration = expirationDate;

				// The bits are cast to uint for the feature helper. The positive check above keeps
				// the cast value unchanged.
				var bits2 = (uint)bits;
				// All five of AMPLIB, E13B, MICRVERIFY, IMGREPAIR and FLDPARSE are required.
				// Camera and Sobel are optional extras read only after that test passes.
				if (BeltaliaLM.HasBeltaliaLibFeature(bits2, BELTALIA_Feature.AMPLIB) &&
					BeltaliaLM.HasBeltaliaLibFeature(bits2, BELTALIA_Feature.E13B) &&
					BeltaliaLM.HasBeltaliaLibFeature(bits2, BELTALIA_Feature.MICRVERIFY) &&
					BeltaliaLM.HasBeltaliaLibFeature(bits2, BELTALIA_Feature.IMGREPAIR) &&
					BeltaliaLM.HasBeltaliaLibFeature(bits2, BELTALIA_Feature.FLDPARSE))
				{
					AMPLIBOK = true;
					CAMERAOK = BeltaliaLM.HasBeltaliaLibFeature(bits2, BELTALIA_Feature.Camera);
					SOBELOK = BeltaliaLM.HasBeltaliaLibFeature(bits2, BELTALIA_Feature.Sobel);
					result = true;
				}
				else
				{
					message.Append("AMPLIB does not have the correct license features\n");
					message.AppendFormat("AMPLIB license bits = {0:X}\n", bits);
				}
			}
			else
			{
				message.Append("AMPLIB is not licensed\n");
			}

			return result;
		}
	}
}
