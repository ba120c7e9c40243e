/*
 * Unit tests of Datasheet on its own, with no files or processes. They cover reading and writing
 * cells by row number or row name, incrementing, headers, the grid and column views with their
 * write-back, and ToDictList.
 */
using Datasheet;

namespace Tests;

public class DatasheetTests
{
    [Fact]
    public void SchrijfLeesEnIncOpRijnummerEnRijnaam()
    {
        // Rows are addressed by index or by name. Column names are expected to ignore case:
        // "Aantal" written on row 1 is the column that Inc(1, "aantal") raises.
        var sheet = new Datasheet.Datasheet("test");
        sheet.Schrijf(0, "naam", "eerste");
        sheet.Schrijf(1, "Aantal", 2);
        sheet.Schrijf("totaal", "aantal", 5);
        sheet.SetHeader("Patiënt", "Jan");

        Assert.Equal("eerste", sheet.Lees(0, "NAAM"));
        Assert.Equal(5, sheet.Lees("Totaal", "aantal"));
        Assert.Equal("leeg", sheet.Lees(7, "naam", "leeg"));
        // Worked numbers: row 1 holds 2, so the default step gives 3; "totaal" holds 5, and 5 plus
        // 10 gives 15; the unknown row "nieuw" is created and returns 1.
        Assert.Equal(3, sheet.Inc(1, "aantal"));
        Assert.Equal(15, sheet.Inc("totaal", "aantal", 10));
        Assert.Equal(1, sheet.Inc("nieuw", "aantal"));
        // Four rows by now: 0, 1, "totaal" and "nieuw", so Inc on an unknown row name adds a row.
        Assert.Equal(4, sheet.Rijen.Count);
        // A text value can't be incremented: Inc throws a plain Exception whose message quotes the
        // value.
        var fout = Assert.Throws<Exception>(() => sheet.Inc(0, "naam"));
        Assert.Contains("'eerste' kan niet worden verhoogd", fout.Message);
        Assert.Equal("Jan", sheet.GetHeader("Patiënt"));
        // An unknown header reads as an empty string.
        Assert.Equal("", sheet.GetHeader("onbekend"));
        Assert.Equal("Patiënt", Assert.Single(sheet.Headers).Name);
    }

    [Fact]
    public void CellenEnKolommenWeergaven()
    {
        var sheet = new Datasheet.Datasheet("grid");
        sheet.MaakRijen(new[] { "r1", "r2" });
        sheet.MaakKolommen(new[] { "a", "b" });
        sheet.Schrijf(0, "a", "1");
        // Colspan 2 sits on column b of row 1. Cellen is expected to add a third cell with Colspan
        // 0 for the position the span covers, while row 0 ends after its one written cell.
        sheet.Schrijf(1, "b", "4", new CellAttr { Colspan = 2 });

        var cellen = sheet.Cellen;
        Assert.Equal("1", Assert.Single(cellen[0]).Waarde);
        Assert.Equal(new[] { 1, 2, 0 }, cellen[1].Select(c => c.Attr.Colspan));

        // With both flags the grid gets a header row that starts with "[-Origin-]" followed by the
        // column names, and each row starts with its row name, so data moves one place right and
        // down.
        var rijen = sheet.GetCellen(true, true);
        Assert.Equal(new[] { "[-Origin-]", "a", "b" }, rijen[0].Take(3).Select(c => (string)c.Waarde));
        Assert.Equal(new[] { "r2", "", "4" }, rijen[2].Take(3).Select(c => (string)c.Waarde));

        var kolommen = sheet.GetCellenInKolommen(true);
        Assert.Equal(new[] { "b", "", "4" }, kolommen[1].Select(c => (string)c.Waarde));

        rijen[1][0].Waarde = "eerste";
        rijen.RemoveAt(0);
        // The header row is removed before write-back, and the edited first cell of r1 renames
        // that row to "eerste".
        sheet.SetCellen(ref rijen, true);
        Assert.Equal("eerste", sheet.Rijen[0].Naam);
        Assert.Equal("4", sheet.Lees("r2", "b"));

        kolommen[0][0].Waarde = "A2";
        // kolommen was taken before the rename, and the first cell of each column holds its name,
        // so writing it back renames column a to A2 while its values stay put.
        sheet.SetCellenFromKolommen(ref kolommen, true);
        Assert.Equal("1", sheet.Lees(0, "A2"));

        var dicts = sheet.ToDictList();
        Assert.Equal("4", dicts[1]["b"]);
        Assert.Equal("1", dicts[0]["A2"]);
    }

    [Fact]
    public void ToDictListMetEenRijZonderLaatsteCellen()
    {
        var sheet = new Datasheet.Datasheet("bezoeken");
        sheet.Schrijf(0, "Patiënt", "Jan");
        sheet.Schrijf(0, "Bezoeken", 2);
        sheet.Schrijf(0, "Datum", "11-12-2026");
        sheet.Schrijf("totaal", "Bezoeken", 2);
        sheet.MaakKolom("Opmerking");

        // Row "totaal" only has Bezoeken and no row has Opmerking. Every dictionary is still
        // expected to carry every column, with empty cells as "" and the number 2 as "2".
        var dicts = sheet.ToDictList();
        Assert.Equal("11-12-2026", dicts[0]["Datum"]);
        Assert.Equal("", dicts[0]["Opmerking"]);
        Assert.Equal(new[] { "", "2", "" }, new[] { dicts[1]["Patiënt"], dicts[1]["Bezoeken"], dicts[1]["Datum"] });
    }
}
