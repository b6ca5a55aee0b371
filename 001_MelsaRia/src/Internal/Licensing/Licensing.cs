/*
 * Declares the internal enumerations whose members name license features and products for the
 * BeltaliaLM feature checks, covering the BeltaliaLib library, the X9 library and the item count
 * product. It also declares three empty types.
 */
using System.Runtime.Versioning;
using System.Security.Cryptography;

namespace MelsaRia.Internal.Licensing
{
	internal enum AccessMode : uint
	{
		Read = 0,
		Write = 1
	}

	internal enum BELTALIA_Feature : int
	{
		E13B = 0,
		CMC7 = 1,
		SPEED1 = 2,
		SPEED2 = 3,
		SPEED3 = 4,
		SPEED4 = 5,
		SPEED5 = 6,
		IMGREPAIR = 7,
		MICRVERIFY = 8,
		MICRBATCH = 9,
		FLDPARSE = 10,
		BAR39 = 11,
		BAR1D = 12,// BAR128, UPCA, UPCE, EAN8, EAN13
		BAR417 = 13,
		AMPLIB = 14,
		BARDM = 15, // DATAMATRIX
		Camera = 16,
		CLICK = 17,
		XIPPRINT = 18,
		X937 = 19,
		X9EDIT = 20,
		X9FEATURE = 21,
		X9180 = 22,
		TIFFQualify = 23,
		X9DataEntry = 24,
		Sobel = 25,
		ReplaceSpeed = 26,
		VMOK = 27
	}

	/// <summary>
	/// ItemCount is the only product code. ItemCountLicenseInfo passes it to BELTALIA_Features to
	/// read the item count feature bits.
	/// </summary>
	internal enum LicProductCode : int
	{
		ItemCount
	}

	internal enum X9_Feature : int
	{
		X937,
		X9RCC,
		Class3,
		Class4,
		Class5,
		X9180,
		X9SORT
	}

	/// <summary>
	/// Members take implicit values 0 through 16. Inserting or reordering a member changes the
	/// value that every later member passes to HasFeature.
	/// </summary>
	internal enum ItemCount_Feature : int
	{
		ItemCount,
		VerifyAmount,
		VerifyPayee,
		VerifyOther,
		Fraud,
		PositivePay,
		HighVolume,
		Class1,
		Class2,
		Class3,
		Class4,
		Class5,
		Class6,
		Class7,
		Class8,
		Class9,
		Class10
	}

	internal enum LicenseType : int
	{
	}

	internal struct LMOpenOptions
	{
	}

	internal struct BeltaliaLMAuthorization
	{
	}
}
