namespace Office.PdfExport;

/// <summary>
/// Every implementation follows the source and destination path rules given in the summary below.
/// </summary>
public interface IPdfExporter
{
	/// <summary>
	/// Produce a pdf file from a word or excel document.
	/// </summary>
	/// <param name="source">The source file full path.</param>
	/// <param name="destination">An optional destination. If none provided,
	/// the file will end up in the same folder as the source. If provided the
	/// path must exist.</param>
	OpenACInterface.Koppelingen.Types.Result ExportToPdf(string source, string destination);
}
