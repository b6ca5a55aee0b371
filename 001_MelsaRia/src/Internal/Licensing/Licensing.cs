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
}
