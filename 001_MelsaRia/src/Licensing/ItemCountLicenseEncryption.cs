/*
 * Stores text in files, AES-encrypted and Base64-encoded, using one key and IV. The constructor
 * loads that key and IV from two binary files in a given folder, or generates and writes them
 * there first. The constructor also creates the folder when it is missing and fixes the key
 * material for the object's lifetime. CreateEncryptedLicenseFile writes a fresh license holding a
 * click count, SaveToEncryptedFile overwrites an existing file, and ReadFromEncryptedFile reverses
 * the encoding. A file written under one key and IV needs those same key and IV files to be
 * decrypted later.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace MelsaRia.Licensing
{
	public class ItemCountLicenseEncryption
	{
		public const string EncryptedKeyFilename = "MelsaRiaKey.bin";
		public const string EncryptedIVFilename = "MelsaRiaIV.bin";
		public const string LicenseFilename = "MelsaRia.lic";

		public string EncryptedKeyFilepath { get; private set; }

		public string EncryptedIVFilepath { get; private set; }

		private readonly string _encryptedKeysPath; // where the keys are stored
		private byte[] _encryptedAesKey;
		private byte[] _encryptedAesIV;
		private readonly Aes _aes;

		public ItemCountLicenseEncryption(string encryptedKeysFilepath)
		{
			// Null, empty and whitespace-only paths are all rejected here.
			if (string.IsNullOrWhiteSpace(encryptedKeysFilepath))
			{
				throw new ArgumentNullException("The path of the encrypted key files must be provided.");
			}

			_encryptedKeysPath = encryptedKeysFilepath;
			if (!Directory.Exists(_encryptedKeysPath))
			{
				Directory.CreateDirectory(_encryptedKeysPath);
			}

			EncryptedIVFilepath = Path.Combine(_encryptedKeysPath, EncryptedIVFilename);
			EncryptedKeyFilepath = Path.Combine(_encryptedKeysPath, EncryptedKeyFilename);

			_aes = Aes.Create();
			GetEncryptedKeys();
		}

		public void CreateEncryptedLicenseFile(string pathOnly, int numberOfClicks)
		{
			var itemCount = new ItemCount(numberOfClicks, DateTime.Today, "melsaria");

			var licenseFilepath = Path.Combine(pathOnly, LicenseFilename);
			// Creating and immediately disposing the file creates it, or truncates an existing
			// one. This lets the existence check in SaveToEncryptedFile pass.
			using (File.Create(licenseFilepath))
			{
			}

			SaveToEncryptedFile(itemCount.ToString(), licenseFilepath);
		}

		public void SaveToEncryptedFile(string text, string encryptedFilepath)
		{
			// Saving never creates a file. A missing target throws ArgumentException.
			ValidateFileExists(encryptedFilepath);
			using (var sw = new StreamWriter(encryptedFilepath))
			{
				sw.Write(EncryptText(text));
			}
		}

		public string ReadFromEncryptedFile(string encryptedFilepath)
		{
			var streamString = string.Empty;

			using (var stream = File.OpenRead(encryptedFilepath))
			{
				using (var sr = new StreamReader(stream))
				{
					var encryptedText = sr.ReadToEnd();
					// An empty or whitespace-only file fails here rather than decrypting to an
					// empty string.
					if (string.IsNullOrWhiteSpace(encryptedText))
					{
						throw new InvalidOperationException("The file " + encryptedFilepath + " is empty and therefore invalid. Contact MelsaRia support.");
					}

					streamString = DecryptText(encryptedText);
				}
			}
			return streamString;
		}

		private void GetEncryptedKeys()
		{
			// only create keys if key or iv files don't exist
			if (!File.Exists(EncryptedIVFilepath) || !File.Exists(EncryptedKeyFilepath))
			{
				// When either file is missing, both files are rewritten from the freshly generated
				// Aes key and IV. Text encrypted under the earlier pair then no longer decrypts
				// with this object.
				_encryptedAesIV = _aes.IV;
				File.WriteAllBytes(EncryptedIVFilepath, _encryptedAesIV);

				_encryptedAesKey = _aes.Key;
				File.WriteAllBytes(EncryptedKeyFilepath, _encryptedAesKey);
			}
			else
			{
				_encryptedAesIV = File.ReadAllBytes(EncryptedIVFilepath);
				_encryptedAesKey = File.ReadAllBytes(EncryptedKeyFilepath);
			}
		}

		private string EncryptText(string plainText)
		{
			// The stored key and IV are passed explicitly, so the values loaded from the files are
			// used rather than whatever _aes holds.
			var encryptor = _aes.CreateEncryptor(_encryptedAesKey, _encryptedAesIV);

			using (var msEncrypt = new MemoryStream())
			{
				using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
				{
					// Disposing the writer and then the CryptoStream flushes the final padded
					// block into msEncrypt. ToArray is therefore called only after both are
					// closed.
					using (var swEncrypt = new StreamWriter(csEncrypt))
					{
						swEncrypt.Write(plainText);
					}
				}
				return Convert.ToBase64String(msEncrypt.ToArray());
			}
		}

		/// <summary>
		/// Content that is not valid Base64 is returned unchanged. For example, a file holding
		/// plain unencoded text reads back as that same text.
		/// </summary>
		private string DecryptText(string encryptedData)
		{
			var decryptor = _aes.CreateDecryptor(_encryptedAesKey, _encryptedAesIV);

			try
			{
				using (var msDecrypt = new MemoryStream(Convert.FromBase64String(encryptedData)))
				{
					using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
					{
						using (var srDecrypt = new StreamReader(csDecrypt))
						{
							return srDecrypt.ReadToEnd();
						}
					}
				}
			}
			catch (FormatException)
			{
				// If the data is not Base64 encoded, return it as is
				return encryptedData;
			}
		}

		private void ValidateFileExists(string filepath)
		{
			if (!File.Exists(filepath))
			{
				throw new ArgumentException("The file " + filepath + " does not exist. Please contact MelsaRia support.");
			}
		}
	}
}
