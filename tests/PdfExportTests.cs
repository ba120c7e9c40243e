/*
 * Tests LibreOfficeExporter directly. It must create the PDF at the given destination, whether or
 * not that name matches the one LibreOffice picks, and report a program that can't be started as
 * an Error result.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using Office.PdfExport.LibreOffice;
using OpenACInterface.Koppelingen.Types;

namespace Tests;

public class PdfExportTests
{
    internal static string Docx(string map, string tekst)
    {
        // The name is always brief.docx in the given folder, so a second call in the same folder
        // overwrites it.
        var pad = Path.Combine(map, "brief.docx");
        File.WriteAllBytes(pad, WordTests.Document(main => main.Document.Body.Append(new Paragraph(new Run(new Text(tekst))))).ToArray());
        return pad;
    }

    [Fact]
    public void LibreOfficeExporterMaaktPdfNaastDeBestemming()
    {
        // De exporter zet het pad tussen quotes (Windows); op Linux zoekt .NET die naam letterlijk op
        var map = Directory.CreateTempSubdirectory().FullName;
        // Takes the first soffice found on PATH; the PATH change below then holds for the rest of
        // the test process.
        var soffice = Environment.GetEnvironmentVariable("PATH").Split(':').Select(p => Path.Combine(p, "soffice")).First(File.Exists);
        File.CreateSymbolicLink(Path.Combine(map, "\"soffice\""), soffice);
        Environment.SetEnvironmentVariable("PATH", map + ":" + Environment.GetEnvironmentVariable("PATH"));
        var bron = Docx(map, "Hallo");

        var result = new LibreOfficeExporter("soffice").ExportToPdf(bron, Path.Combine(map, "brief.pdf"));

        Assert.Equal(ResultCode.OK, result.Code);
        Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(map, "brief.pdf")));
        // uit.pdf differs from the brief.pdf LibreOffice writes, so the exporter has to move its
        // output there.
        Assert.Equal(ResultCode.OK, new LibreOfficeExporter("soffice").ExportToPdf(bron, Path.Combine(map, "uit.pdf")).Code);
        Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(map, "uit.pdf")));
        // An unknown program yields an Error result rather than an exception.
        Assert.Equal(ResultCode.Error, new LibreOfficeExporter("bestaat-niet").ExportToPdf(bron, Path.Combine(map, "x.pdf")).Code);
    }
}
