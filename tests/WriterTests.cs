/*
 * Checks the HTML, TSV and CSV datasheet writers on one sample sheet. Each is written through the
 * shared writer interface into memory and read back as UTF-8. The sample has a name with angle
 * brackets, a value with a comma and quotes, and a second row with no waarde. That way escaping,
 * quoting and empty cells all show up.
 */
using System.Text;
using Datasheet;

namespace Tests;

public class WriterTests
{
    public static Datasheet.Datasheet Voorbeeld()
    {
        var sheet = new Datasheet.Datasheet("Meting <1>");
        sheet.Schrijf(0, "naam", "Jan, \"de\" man");
        sheet.Schrijf(0, "waarde", 12);
        sheet.Schrijf(1, "naam", "Piet");
        return sheet;
    }

    private static string Schrijf(IDatasheetWriter writer, params Datasheet.Datasheet[] sheets)
    {
        using var stream = new MemoryStream();
        writer.Write(sheets, stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    [Fact]
    public void HtmlToontNaamKoppenEnGecodeerdeWaarden()
    {
        var sheet = Voorbeeld();
        sheet.SetHeader("arts", "Dr. A & B");
        var html = Schrijf(new HtmlDatasheetWriter(), sheet);
        // The sheet becomes a tab pane labelled with its HTML-encoded name, and header values and
        // column names are shown in strong.
        Assert.Contains("<el-tab-pane label='Meting &lt;1&gt;'>\n<table>", html);
        Assert.Contains("</table>\n</el-tab-pane>", html);
        Assert.Contains("<strong>Dr. A &amp; B</strong>", html);
        Assert.Contains("<td><strong>waarde</strong></td>", html);
        Assert.Contains("Jan, &quot;de&quot; man</td>", html);
    }

    [Fact]
    public void TsvSchrijftEenSheet()
    {
        // Columns follow first-write order and lines end in CRLF. TSV leaves the comma and quotes
        // as they are, and the missing waarde leaves an empty cell after the tab. More than one
        // sheet throws a plain Exception.
        Assert.Equal("naam\twaarde\r\nJan, \"de\" man\t12\r\nPiet\t\r\n", Schrijf(new TsvDatasheetWriter(), Voorbeeld()));
        Assert.Throws<Exception>(() => Schrijf(new TsvDatasheetWriter(), Voorbeeld(), Voorbeeld()));
    }

    [Fact]
    public void CsvQuoteertVeldenMetKommaOfQuote()
    {
        // A field with a comma or quote is wrapped in quotes with each inner quote doubled, while
        // Piet is written bare.
        Assert.Equal("naam,waarde\r\n\"Jan, \"\"de\"\" man\",12\r\nPiet,\r\n", Schrijf(new CsvDatasheetWriter(), Voorbeeld()));
        Assert.Throws<Exception>(() => Schrijf(new CsvDatasheetWriter(), Voorbeeld(), Voorbeeld()));
    }
}
