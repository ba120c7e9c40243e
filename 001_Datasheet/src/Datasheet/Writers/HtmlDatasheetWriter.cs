/*
 * Renders datasheets as an el-tabs element holding one el-tab-pane per sheet, labelled with the
 * sheet name and wrapping a table. Each table has one row per header key, then a row of column
 * names when XAsAfbeelden is set, then one row per Rij. When YAsAfbeelden is set, each row starts
 * with a row-name cell. Names, keys and values are HTML-encoded.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Datasheet
{
    public class HtmlDatasheetWriter : IDatasheetWriter
    {
        public void Write(Datasheet sheet, Stream stream)
        {
            Write(new List<Datasheet> { sheet }, stream);
        }
        private string Td(Kolom kolom, Cell cell) {
             string b = "";
             string i = "";
             string kleur = "black";
             string achtergrond = "white";
             string breedte = "";
             // Colours are fixed, and b and i around the value are empty. A width style is added
             // only for Breedte above 1, so Breedte 120 gives width: 120px;.
             if(kolom.Breedte > 1) breedte = $"width: {kolom.Breedte}px;";
             return string.Format(@"<td
                style='color: {0}; background-color: {1}; {2}'>{3}{4}{5}</td>",kleur,achtergrond,breedte,b,WebUtility.HtmlEncode($"{cell.Waarde}"),i);
        }
        public void Write(IEnumerable<Datasheet> sheets, Stream stream)
        {
            var w = new StreamWriter(stream);
            w.WriteLine("<el-tabs>\n");
            foreach (var sheet in sheets)
            {
                w.WriteLine($"<el-tab-pane label='" + WebUtility.HtmlEncode($"{sheet.Naam}") + "'>");
                w.WriteLine("<table>");
                //Headers tonen
                if(sheet.HeaderKeys.Count > 0)
                {
                    // The table width is the column count, plus one when row names are shown. The
                    // key cell takes one, so the value spans the rest, at least 1. For example, 3
                    // columns with row names gives a span of 3.
                    int aantal = Math.Max(1, sheet.Kolommen.Count - 1 + (sheet.YAsAfbeelden ? 1 : 0));
                    foreach(var key in sheet.HeaderKeys)
                    {
                        w.WriteLine("<tr>");
                        w.WriteLine($"<td>" + WebUtility.HtmlEncode($"{key}") + "</td>");
                        w.WriteLine($"<td colspan='{aantal}'><strong>{WebUtility.HtmlEncode($"{sheet.GetHeader(key)}")}</strong></td>");
                        w.WriteLine($"</tr>");
                    }
                }
                //Als XAsAfbeelden, dan kolom headers tonen
                if (sheet.XAsAfbeelden)
                {
                    w.WriteLine($"<tr>");
                    // An empty corner cell above the row-name column keeps the column names
                    // aligned.
                    if(sheet.YAsAfbeelden) w.WriteLine($"<td>&nbsp;</td>");
                    for (int col = 0; col < sheet.Kolommen.Count; col++)
                    {
                        var kolom = sheet.Kolommen[col];
                        w.WriteLine($"<td><strong>" + WebUtility.HtmlEncode(kolom.Naam) + "</strong></td>");
                    }
                    w.WriteLine($"</tr>");
                }
                int row = 0;
                foreach (var rij in sheet.Rijen)
                {
                    w.WriteLine("<tr>");
                    if (sheet.YAsAfbeelden) w.WriteLine($"<td><strong>" + WebUtility.HtmlEncode(rij.Naam) + "</strong></td>");
                    int col=0;
                    foreach (var kolom in sheet.Kolommen)
                    {
                        // row and col count positions in Rijen and Kolommen, so each cell is
                        // fetched by index.
                        Cell cell = sheet.Get(row, col, "");
                        w.WriteLine(Td(kolom,cell));
                        col++;
                    }
                    w.WriteLine("</tr>");
                    row++;
                }
                w.WriteLine("</table>");
                w.WriteLine("</el-tab-pane>");
            }
            w.WriteLine("</el-tabs>");
            // Flush pushes the buffered text into the stream. The writer is not disposed, so the
            // stream is left open.
            w.Flush();
        }
    }

}
