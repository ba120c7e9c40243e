/*
 * End-to-end tests of the print and pdf_export commands. Each runs the handler through
 * Handler.Start, then checks the posted Result and the side effect: a new CUPS job, label lines on
 * standard output, or a PDF on disk or on the server. soffice and a CUPS queue named PDF must be
 * present.
 */
using System.Diagnostics;
using Newtonsoft.Json;
using Office.Excel.DatasheetWriter;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;

namespace Tests;

public class PrintTests
{
    internal static (string Docx, string Xlsx) Bestanden()
    {
        var map = Directory.CreateTempSubdirectory().FullName;
        // The xlsx comes from ExcelDatasheetWriter with WriterTests.Voorbeeld and the docx from
        // PdfExportTests.Docx, both in one new folder.
        var xlsx = Path.Combine(map, "lijst.xlsx");
        using (var stream = File.Create(xlsx))
        {
            new ExcelDatasheetWriter().Write(WriterTests.Voorbeeld(), stream);
        }
        return (PdfExportTests.Docx(map, "Hallo"), xlsx);
    }

    private static int PrintJobs()
    {
        // -W all lists both finished and pending jobs of the PDF queue, one per line, so the count
        // never drops and one print shows as exactly one more line.
        using var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W all -o PDF") { RedirectStandardOutput = true });
        return lpstat.StandardOutput.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries).Length;
    }

    [Fact]
    public void WordEnExcelNaarDeStandaardprinter()
    {
        var (docx, xlsx) = Bestanden();
        foreach (var bestand in new[] { docx, xlsx })
        {
            var jobs = PrintJobs();
            // With no Device, lp prints to the default destination, which must be the PDF queue
            // for the count to change.
            Handler.Start(new { Commando = "print", DataUrl = bestand });
            Assert.Equal((ResultCode.OK, ""), (Handler.Resultaat().Code, Handler.Resultaat().Message));
            Assert.Equal(jobs + 1, PrintJobs());
        }

        // With the dummy switch nothing reaches CUPS, and the message names the file.
        Handler.Start(new { Commando = "print", DataUrl = docx, Switches = new[] { ProtocolSwitches.DUMMY_PRINTEN } });
        Assert.Equal($"Dummy print van '{docx}'", Handler.Resultaat().Message);

        // CUPS_SERVER points lp at a path that doesn't exist, so lp fails; the expected error then
        // says no print implementation exists for docx.
        Handler.Start(new { Commando = "print", DataUrl = docx }, new Dictionary<string, string> { ["CUPS_SERVER"] = "/bestaat/niet" });
        Assert.Equal((ResultCode.Error, "Geen print implementatie voor extensie 'docx'"), (Handler.Resultaat().Code, Handler.Resultaat().Message));
    }

    [Fact]
    public void BrotherLabels()
    {
        var sjabloon = Path.GetTempFileName();
        // The template lists one object name per line; each Datasheet row becomes one label, with
        // its cells filled by column name.
        File.WriteAllText(sjabloon, "naam\nplaats\n");
        var labels = new Datasheet.Datasheet("labels");
        labels.Schrijf(0, "naam", "Jan");
        labels.Schrijf(0, "plaats", "Gent");
        labels.Schrijf(1, "naam", "Piet");
        labels.Schrijf(1, "plaats", "Brugge");
        Handler.Zet("api/labels", JsonConvert.SerializeObject(labels));
        // Extensie is given because the DataUrl /api/labels has no extension to derive one from;
        // the Datasheet is fetched from the server as JSON.
        var print = new { Commando = "print", Extensie = "lbx", Device = "QL-700", Sjabloon = sjabloon, DataUrl = Handler.Url + "/api/labels" };

        var uit = Handler.Start(print).Uit;
        Assert.Equal(ResultCode.OK, Handler.Resultaat().Code);
        // Two rows give two lines, in row order and with the objects in template order.
        Assert.Equal("label QL-700: naam=Jan; plaats=Gent\nlabel QL-700: naam=Piet; plaats=Brugge\n", uit);

        // Anonymous types support with, so only DataUrl changes; the server's 404 shows up in the
        // message.
        Handler.Start(print with { DataUrl = Handler.Url + "/api/bestaat-niet" });
        Assert.Contains("404", Handler.Resultaat().Message);

        // A template that can't be read ends the run with this message and no labels.
        Handler.Start(print with { Sjabloon = sjabloon + ".weg" });
        Assert.Equal($"Het sjabloon '{sjabloon}.weg' kon niet worden ingelezen. Er wordt niks geprint.", Handler.Resultaat().Message);
    }

    [Fact]
    public void PdfExportVanWordEnExcel()
    {
        var (docx, xlsx) = Bestanden();
        // ook een .doc en een .csv: de PDF komt naast het bestand, dat blijft wat het was
        var doc = Path.Combine(Path.GetDirectoryName(docx), "memo.doc");
        File.Copy(docx, doc);
        var csv = Path.Combine(Path.GetDirectoryName(xlsx), "tabel.csv");
        File.WriteAllText(csv, "naam,waarde\nJan,12\n");
        // For each local file the PDF is expected at the same path with .pdf, and the source must
        // not have been replaced by it.
        foreach (var bestand in new[] { docx, xlsx, doc, csv })
        {
            Handler.Start(new { Commando = "pdf_export", DataUrl = bestand });
            Assert.Equal(ResultCode.OK, Handler.Resultaat().Code);
            Assert.StartsWith("%PDF", File.ReadAllText(Path.ChangeExtension(bestand, ".pdf")));
            Assert.False(File.ReadAllText(bestand).StartsWith("%PDF"));
        }

        // op de server (WebDAV): Word vraagt de PDF op het pad met het token, Excel op het pad zonder; hij komt er met een PUT
        foreach (var (bestand, pad) in new[] { (docx, $"{Handler.Token}/dav/brief.docx"), (xlsx, "dav/lijst.xlsx") })
        {
            // The file is copied where each request will look: for the docx under a first path
            // segment equal to the token, for the xlsx without it.
            Directory.CreateDirectory(Path.GetDirectoryName(Handler.Pad(pad)));
            File.Copy(bestand, Handler.Pad(pad), true);
            Handler.Start(new { Commando = "pdf_export", DataUrl = $"{Handler.Url}/dav/{Path.GetFileName(bestand)}" });
            Assert.Equal(ResultCode.OK, Handler.Resultaat().Code);
            // The PDF arrives by PUT, and the server stores it beside the copy on the same path
            // with .pdf.
            Assert.StartsWith("%PDF", File.ReadAllText(Handler.Pad(Path.ChangeExtension(pad, ".pdf"))));
        }

        // The test expects a .pdf source to be refused with this message.
        Handler.Start(new { Commando = "pdf_export", DataUrl = Path.ChangeExtension(docx, ".pdf") });
        Assert.Equal((ResultCode.Error, "Geen PDF-exporter voor extensie 'pdf'"), (Handler.Resultaat().Code, Handler.Resultaat().Message));
    }
}
