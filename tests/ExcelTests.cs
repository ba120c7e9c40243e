/*
 * Round-trip tests of the Excel side. ExcelDatasheetWriter turns Datasheets into an xlsx that
 * EPPlus reads back to check layout, number formats, fills, merges and charts.
 * ExcelDatasheetReader turns a sheet back into a Datasheet, and VulBookmarksIn fills <<field>>
 * placeholders through the Open XML SDK.
 */
using Datasheet;
using DocumentFormat.OpenXml.Packaging;
using Office.Excel.DatasheetReader;
using Office.Excel.DatasheetWriter;
using Office.Excel.Extensions;
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;

namespace Tests;

public class ExcelTests
{
    [Fact]
    public void WriterSchrijftOpmaakEnGrafiekEnReaderLeestTerug()
    {
        var opgemaakt = new Datasheet.Datasheet("Opgemaakt");
        opgemaakt.SetHeader("Patiënt", "Jan");
        opgemaakt.MaakKolommen(new[] { "a", "b", "c" });
        opgemaakt.Schrijf("r1", "a", 0.25, new CellAttr { Format = CellFormat.cfPercent, Achtergrondkleur = "#FF0000" });
        opgemaakt.Schrijf("r1", "b", 3, new CellAttr { Format = CellFormat.cfInteger, Colspan = 2, Bold = true });
        opgemaakt.Schrijf("r2", "a", 0.75);
        opgemaakt.Charts.Add(new Chart { Name = "taart", Title = "Verdeling", Series = { new Serie {
            YRange = new Datasheet.Range { FromRow = 1, ToRow = 2, FromCol = 1, ToCol = 1 },
            XRange = new Datasheet.Range { FromRow = 1, ToRow = 2, FromCol = 0, ToCol = 0 } } } });
        var plat = new Datasheet.Datasheet("Plat", verbergYAs: true);
        plat.Schrijf(0, "naam", "Jan");
        plat.Schrijf(0, "leeftijd", 42);
        plat.Schrijf(1, "naam", "Piet");

        using var stream = new MemoryStream();
        // Both sheets go into one stream; each reader below gets a fresh MemoryStream over a copy
        // of its bytes.
        new ExcelDatasheetWriter().Write(new[] { opgemaakt, plat }, stream);

        using (var package = new ExcelPackage(new MemoryStream(stream.ToArray())))
        {
            var ws = package.Workbook.Worksheets["Opgemaakt"];
            // Layout the assertions expect: the header name in A1 with a merged B1:C1, column
            // names on row 3 from column 2, and row names in column 1 with data from row 4. So r1
            // is row 4 and r2 is row 5.
            Assert.Equal("Patiënt", ws.Cells[1, 1].Value);
            Assert.True(ws.Cells[1, 2, 1, 3].Merge);
            Assert.Equal("a", ws.Cells[3, 2].Value);
            Assert.Equal("r2", ws.Cells[5, 1].Value);
            // cfPercent maps to the format "0.00%", and "#FF0000" comes back as ARGB with full
            // alpha, "FFFF0000".
            Assert.Equal("0.00%", ws.Cells[4, 2].Style.Numberformat.Format);
            Assert.Equal("FFFF0000", ws.Cells[4, 2].Style.Fill.BackgroundColor.Rgb);
            // Colspan 2 on column b merges columns 3 and 4 of row 4, and Bold is found on the
            // first cell of that merge.
            Assert.True(ws.Cells[4, 3, 4, 4].Merge);
            Assert.True(ws.Cells[4, 3].Style.Font.Bold);
            // The Datasheet's chart is expected as a doughnut chart, the only drawing on the
            // sheet, with the Title as its text.
            var chart = Assert.IsAssignableFrom<ExcelDoughnutChart>(Assert.Single(ws.Drawings));
            Assert.Equal("Verdeling", chart.Title.Text);
        }

        // Numbers come back as text ("42") and a cell never written reads as "", so the reader is
        // not expected to restore types.
        var gelezen = new ExcelDatasheetReader().Read(new MemoryStream(stream.ToArray())).Single(s => s.Naam == "Plat");
        Assert.Equal(new[] { "naam", "leeftijd" }, gelezen.Kolommen.Select(k => k.Naam));
        Assert.Equal("42", gelezen.Lees(0, "leeftijd"));
        Assert.Equal("Piet", gelezen.Lees(1, "naam"));
        Assert.Equal("", gelezen.Lees(1, "leeftijd"));
    }

    [Fact]
    public void VulBookmarksInVultVeldenTussenHaken()
    {
        using var stream = new MemoryStream();
        // EPPlus builds the input: two placeholders, one plain cell and a chart sheet beside the
        // worksheet.
        using (var package = new ExcelPackage(stream))
        {
            var ws = package.Workbook.Worksheets.Add("blad");
            ws.Cells[1, 1].Value = "<<Naam>>";
            ws.Cells[2, 1].Value = "<<onbekend>>";
            ws.Cells[3, 1].Value = "gewoon";
            package.Workbook.Worksheets.AddChart("grafiek", eChartType.Pie);
            package.Save();
        }
        using (var doc = SpreadsheetDocument.Open(stream, true))
        {
            // The key is lower case while the cell says "<<Naam>>", so the match is expected to
            // ignore case. Disposing the editable document writes the changes into the stream
            // before it is read again.
            doc.VulBookmarksIn(new Dictionary<string, object> { ["naam"] = "Jan" });
        }
        using var gevuld = new ExcelPackage(new MemoryStream(stream.ToArray()));
        var cellen = gevuld.Workbook.Worksheets["blad"].Cells;
        // The known field is filled, the unknown field is emptied, and text without brackets is
        // left as it was.
        Assert.Equal(new object[] { "Jan", "", "gewoon" }, new[] { cellen[1, 1].Value, cellen[2, 1].Value, cellen[3, 1].Value });
        // de reader slaat het grafiekblad ook over
        Assert.Equal("blad", Assert.Single(new ExcelDatasheetReader().Read(new MemoryStream(stream.ToArray()))).Naam);
    }
}
