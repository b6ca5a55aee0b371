/*
 * Enforces a daily item limit by keeping a usage count in an encrypted license file in the license
 * server folder. The constructor requires that the item count license loaded, that it is not
 * expired, and that the file exists. Add reads the count, increments it, checks it against the
 * limit and rewrites it, all under a per-instance lock. GetItemCount and AnyItemsLeft only read
 * the count. All reads and writes go through one ItemCountLicenseEncryption keyed from the same
 * folder.
 */
using System;
using System.IO;
using MelsaRia.Interfaces;
using MelsaRia.Internal.Licensing;

namespace MelsaRia.Licensing
{
	public class ItemCounter
	{
		/// <summary>
		/// Near-limit warnings start once fewer than five items remain. With 100 available, using
		/// item 96 warns because 96 + 5 = 101 &gt; 100, while using item 95 does not because 95 + 5
		/// = 100.
		/// </summary>
		public const int WarningCount = 5;
		private readonly object _addLock = new object();

		private string _licenseFileWithPath;
		private ItemCountLicenseEncryption _encryption;
		private ILogger _logger;

		public ItemCounter(ILogger logger, ItemCountLicenseInfo itemCountLicenseInfo)
		{
			if (itemCountLicenseInfo == null)
			{
				throw new InvalidOperationException("The item count license either does not exist or could not be loaded. Contact MelsaRia support.");
			}

			var serverPath = BeltaliaLM.GetServerPath();
			if (string.IsNullOrWhiteSpace(serverPath))
			{
				// A fixed public folder is used when BeltaliaLM reports no server path.
				serverPath = @"C:\Users\Public\BELTALIALicenses";
			}

			_licenseFileWithPath = Path.Combine(serverPath, "MelsaRia.lic");

			if (!File.Exists(_licenseFileWithPath))
			{
				throw new ArgumentException("The item count daily click license file " + _licenseFileWithPath + " does not exist. Contact MelsaRia support.");
			}

			if (itemCountLicenseInfo != null && itemCountLicenseInfo.IsExpired)
			{
				throw new InvalidOperationException("The item count license (License Manager) is expired. Contact MelsaRia support.");
			}

			_encryption = new ItemCountLicenseEncryption(Path.GetDirectoryName(_licenseFileWithPath));
			_logger = logger;
		}

		/// <summary>
		/// LoadItemCountLicense turns any load failure into null. The constructor above then
		/// reports that null as an InvalidOperationException.
		/// </summary>
		public ItemCounter(ILogger logger) : this(logger, LoadItemCountLicense())
		{
		}

		public void Add()
		{
			lock (_addLock)
			{
				var text = _encryption.ReadFromEncryptedFile(_licenseFileWithPath);
				var itemCount = new ItemCount(text);

				itemCount.ItemsUsed += 1;

				// This throws before the save, so the stored count never rises past the limit.
				if (itemCount.ItemsUsed > itemCount.AvailableItemsPerDay)
				{
					throw new InvalidOperationException($"The item count {itemCount.ItemsUsed} is exceeded for today ({itemCount.AvailableItemsPerDay} items are available today). Please contact MelsaRia support.");
				}

				if (itemCount.ItemsUsed == itemCount.AvailableItemsPerDay)
				{
					_logger.LogWarningMessage($"{itemCount.ItemsUsed} items have been used today, which meets the limit of {itemCount.AvailableItemsPerDay}. Please contact MelsaRia support to update the license.");
				}
				else if ((itemCount.ItemsUsed + WarningCount) > itemCount.AvailableItemsPerDay)
				{
					_logger.LogWarningMessage($"{itemCount.ItemsUsed} items have been used today, which is close to the limit of {itemCount.AvailableItemsPerDay}. Please contact MelsaRia support if you expect to exceed this maximum.");
				}

				_encryption.SaveToEncryptedFile(itemCount.ToString(), _licenseFileWithPath);
			}
		}

		public ItemCount GetItemCount()
		{
			var itemCount = new ItemCount(_encryption.ReadFromEncryptedFile(_licenseFileWithPath));
			return itemCount;
		}

		public bool AnyItemsLeft()
		{
			var itemCount = GetItemCount();
			// Reaching the limit exactly already counts as no items left.
			if (itemCount.ItemsUsed >= itemCount.AvailableItemsPerDay)
			{
				_logger.LogWarningMessage($"{itemCount.ItemsUsed} items have been used today, which is the maximum {itemCount.AvailableItemsPerDay} available. Please contact MelsaRia support for a new license.");
				return false;
			}

			return true;
		}

		private static ItemCountLicenseInfo LoadItemCountLicense()
		{
			try
			{
				return new ItemCountLicenseInfo();
			}
			catch (Exception)
			{ }

			return null;
		}
	}
}
