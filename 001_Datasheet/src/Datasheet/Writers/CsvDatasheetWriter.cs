/*
 * Writes one datasheet as CSV straight to the stream: a line of column names, then one line per
 * row of cell values, each UTF-8 encoded and ending in CRLF. The single-sheet overload forwards
 * through a one-item list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Datasheet
{
    /// <summary>
    /// Exporteert datasheet naar CSV
    /// Kan alleen een sheet exporteren
    /// </summary>
    public class CsvDatasheetWriter :IDatasheetWriter
    {
        public void Write(Datasheet sheet, Stream stream)
        {
            Write(new List<Datasheet> { sheet}, stream);
        }

        private static string Veld(string waarde)
        {
            // Fields without a comma, quote or line break pass unchanged. Other fields are quoted
            // with their inner quotes doubled, so a"b becomes "a""b".
            if (waarde.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0) return waarde;
            return "\"" + waarde.Replace("\"", "\"\"") + "\"";
        }

        public void Write(IEnumerable<Datasheet> sheets, Stream stream)
        {
            // More than one sheet throws; an empty sequence writes nothing.
            if(sheets.Count() > 1)
            {
                throw new Exception("CsvDatasheetWriter kan maar 1 sheet verwerken");
            }
            foreach (var sheet in sheets)
            {
                //Headers
                string h = string.Join(",", sheet.Kolommen.Select(kolom => Veld(kolom.Naam)));
                stream.Write(Encoding.UTF8.GetBytes(h + "\r\n"));
                //Rijen
                for (int row = 0; row < sheet.Rijen.Count; row++)
                {
                    var velden = sheet.Kolommen.Select((kolom, col) => Veld($"{sheet.Get(row, col, "").Waarde}"));
                    stream.Write(Encoding.UTF8.GetBytes(string.Join(",", velden) + "\r\n"));
                }
            }
        }
    }
}
