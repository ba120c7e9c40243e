/*
 * Holds WIA constant values in static groups: command and image format identifiers as GUID
 * strings, scan property IDs as numeric strings, and color mode values as integers.
 */
namespace OpenACProtocolHandler.Modules
{
	/// <summary>
	/// Abstract and holding only constants, so it cannot be instantiated.
	/// </summary>
	public abstract class CommandID
	{
		public const string CommandSynchronize = "{9B26B7B2-ACAD-11D2-A093-00C04F72DC3C}";
		public const string CommandTakePicture = "{AF933CAC-ACAD-11D2-A093-00C04F72DC3C}";
		public const string CommandDeleteAllItems = "{E208C170-ACAD-11D2-A093-00C04F72DC3C}";
		public const string CommandChangeDocument = "{04E725B0-ACAE-11D2-A093-00C04F72DC3C}";
		public const string CommandUnloadDocument = "{1F3B3D8E-ACAE-11D2-A093-00C04F72DC3C}";
	}

	/// <summary>
	/// Format identifiers kept as GUID strings in brace form.
	/// </summary>
	public abstract class FormatID
	{
		public const string FormatBMP = "{B96B3CAB-0728-11D3-9D7B-0000F81EF32E}";
		public const string FormatPNG = "{B96B3CAF-0728-11D3-9D7B-0000F81EF32E}";
		public const string FormatGIF = "{B96B3CB0-0728-11D3-9D7B-0000F81EF32E}";
		public const string FormatJPEG = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";
		public const string FormatTIFF = "{B96B3CB1-0728-11D3-9D7B-0000F81EF32E}";
	}

	/// <summary>
	/// Kept as strings; Scan turns them into property IDs with int.Parse before calling
	/// SetProperty.
	/// </summary>
	public abstract class ScanProperties
	{
		public const string ScanColorMode = "6146";
		public const string HorizontalScanResolutionDpi = "6147";
		public const string VerticalScanResolutionDpi = "6148";
		public const string HorizontalScanStartPixel = "6149";
		public const string VerticalScanStartPixel = "6150";
		public const string HorizontalScanSizePixels = "6151";
		public const string VerticalScanSizePixels = "6152";
		public const string ScanBrightnessPercents = "6154";
		public const string ScanContrastPercents = "6155";
	}

	/// <summary>
	/// Values for the ScanColorMode property; Scan picks Color or Grayscale from config.Color.
	/// </summary>
	public abstract class ScanColorMode
	{
		public const int Unspecified = 0;
		public const int Color = 1;
		public const int Grayscale = 2;
		public const int BlackAndWhite = 4;
	}
}
