using System;
using MelsaRia.Internal.Licensing;

namespace MelsaRia.Licensing
{
	/// <summary>
	/// Reads the Item Count feature bits when constructed. Any failure is rethrown wrapped, so an
	/// existing instance always comes from a found license that has the ItemCount feature.
	/// </summary>
	public class ItemCountLicenseInfo
	{
		public bool VerifyAmountFeature { get; private set; }

		public bool VerifyPayeeFeature { get; private set; }

		public bool VerifyOtherFeature { get; private set; }

		public bool FraudFeature { get; private set; }

		public bool PositivePayFeature { get; private set; }

		public int DailyClicks { get; private set; }

		/// <summary>
		/// Zero or negative days left counts as expired.
		/// </summary>
		public bool IsExpired { get { return DaysLeft < 1; } }

		public int DaysLeft { get; private set; }

		private enum ItemVolumeTierType
		{
			Standard = 0,
			High = 1
		}

		/// <summary>
		/// Index i belongs to flag Class(i+1); the "class 0" comments mean Class1. With Class1 and
		/// Class3 set: 100 + 400 = 500 daily clicks. All ten together: 17500.
		/// </summary>
		private static readonly int[] StandardTierValues = new int[]
		{
			 100,    //class 0
			 200,    //class 1
			 400,    //class 2
			 700,    //class 3
			1100,    //class 4
			1600,    //class 5
			2200,    //class 6
			2900,    //class 7
			3700,    //class 8
			4600,    //class 9
		};

		/// <summary>
		/// Must keep exactly ten entries, like the flags array, or the length check throws. All ten
		/// together: 1,000,000, which is well within int.
		/// </summary>
		private static readonly int[] HighTierValues = new int[]
		{
			 20000,   //class 0
			 25000,   //class 1
			 30000,   //class 2
			 45000,   //class 3
			 65000,   //class 4
			 90000,   //class 5
			120000,   //class 6
			155000,   //class 7
			200000,   //class 8
			250000    //class 9
		};

		public ItemCountLicenseInfo()
		{
			DailyClicks = 0;
			DaysLeft = 0;
			Populate();
		}

		private void Populate()
		{
			try
			{
				var bits = BeltaliaLM.BELTALIA_Features(LicProductCode.ItemCount);

				// Zero bits means no Item Count license at all. This is checked before any single
				// feature.
				if (bits == 0)
				{
					throw new Exception("Item Count license is not found");
				}

				if (!BeltaliaLM.HasFeature(bits, ItemCount_Feature.ItemCount))
				{
					throw new Exception("Item Count license requires the ItemCount license feature");
				}

				VerifyAmountFeature = BeltaliaLM.HasFeature(bits, ItemCount_Feature.VerifyAmount);
				VerifyPayeeFeature = BeltaliaLM.HasFeature(bits, ItemCount_Feature.VerifyPayee);
				VerifyOtherFeature = BeltaliaLM.HasFeature(bits, ItemCount_Feature.VerifyOther);
				FraudFeature = BeltaliaLM.HasFeature(bits, ItemCount_Feature.Fraud);
				PositivePayFeature = BeltaliaLM.HasFeature(bits, ItemCount_Feature.PositivePay);

				DaysLeft = BeltaliaLM.ItemCount_DaysLeft();
				DailyClicks = CalculateDailyClicks(bits);
			}
			catch (Exception e)
			{
				// Wraps both the checks above and license manager failures. Callers get one
				// message, with the cause as the inner exception.
				throw new Exception("Error populating the Item Count license", e);
			}
		}

		public override string ToString()
		{
			return $"{DailyClicks} Daily Clicks. Days Left {DaysLeft}. Verify Amount:{VerifyAmountFeature}, Payee:{VerifyPayeeFeature}, Other:{VerifyOtherFeature}. Fraud:{FraudFeature}, PositivePay:{PositivePayFeature}.";
		}

		/// <summary>
		/// Calculates daily clicks based on the standard or high volume tier values
		/// </summary>
		/// <param name="bits">BELTALIA_Feature bits from license</param>
		/// <returns>Sum of the tier values of the licensed classes</returns>
		private int CalculateDailyClicks(uint bits)
		{
			// HighVolume only selects the value table. With HighVolume and no Class flags,
			// DailyClicks is 0.
			var tierType = BeltaliaLM.HasFeature(bits, ItemCount_Feature.HighVolume) ? ItemVolumeTierType.High : ItemVolumeTierType.Standard;

			// Create the flags array of booleans based on feature bits
			var flags = new bool[]
			{
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class1),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class2),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class3),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class4),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class5),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class6),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class7),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class8),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class9),
				BeltaliaLM.HasFeature(bits, ItemCount_Feature.Class10)
			};

			return CalculateItemVolumeTierTotal(flags, tierType);
		}

		/// <summary>
		/// Calculate the total based the tier values and the flag array
		/// </summary>
		/// <param name="flags">Array of 10 booleans - flag true means include value</param>
		/// <param name="tierValues">Array of values of length 10</param>
		/// <returns>Sum of the tier values whose flag is set</returns>
		private int CalculateTierValue(bool[] flags, int[] tierValues)
		{
			if (flags.Length != tierValues.Length)
			{
				throw new ArgumentException("Flags and tierValues must have the same length.");
			}

			int total = 0;
			for (int i = 0; i < flags.Length; i++)
			{
				if (flags[i])
				{
					total += tierValues[i];
				}
			}

			return total;
		}

		/// <summary>
		/// Calculates the total based on the flags and the item volume tier type.
		/// </summary>
		/// <param name="tierFlags">Flag array of 10 indicating classes</param>
		/// <param name="tierType">Standard or High tier value type</param>
		/// <returns>Sum of the tier values whose flag is set</returns>
		private int CalculateItemVolumeTierTotal(bool[] tierFlags, ItemVolumeTierType tierType)
		{
			int[] tierValues;

			if (tierType == ItemVolumeTierType.Standard)
			{
				tierValues = StandardTierValues;
			}
			else if (tierType == ItemVolumeTierType.High)
			{
				tierValues = HighTierValues;
			}
			else
			{
				throw new ArgumentException("Unsupported tier type");
			}

			if (tierFlags.Length != tierValues.Length)
			{
				throw new ArgumentException("Flags and tier values must have the same length.");
			}

			return CalculateTierValue(tierFlags, tierValues);
		}
	}
}
