/*
 * Writes one datasheet as tab-separated text: a line of column names, then one line per row of
 * cell values. Text is UTF-8, and each line ends in an ASCII CRLF written separately. The
 * single-sheet overload forwards through a one-item list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Datasheet
{
    /// <summary>
    /// Schrijft Datasheet als TSV
    /// Kan alleen een sheet exporteren
    /// </summary>
    public class TsvDatasheetWriter : IDatasheetWriter
    {
        public void Write(Datasheet sheet, Stream stream)
        {
            Write(new List<Datasheet> { sheet }, stream);
        }

        private static string Veld(object waarde)
        {
            // Tabs and line breaks inside a value become spaces, so a value cannot split a column
            // or row; for example, "a\tb" becomes "a b". A null value gives an empty field.
            return $"{waarde}".Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        public void Write(IEnumerable<Datasheet> sheets, Stream stream)
        {
            // More than one sheet throws; an empty sequence writes nothing.
            if(sheets.Count() > 1)
            {
                throw new Exception("TsvDatasheetWriter kan maar 1 sheet verwerken");
            }
            foreach (var sheet in sheets)
            {
                //Headers
                string h = string.Join("\t", sheet.Kolommen.Select(kolom => Veld(kolom.Naam)));
                stream.Write(Encoding.UTF8.GetBytes(h));
                stream.Write(Encoding.ASCII.GetBytes("\r\n"));
                //Rijen
                int row = 0;
                foreach (var rij in sheet.Rijen)
                {
                    int col = 0;
                    List<string> namen = new List<string>();
                    foreach (var kolom in sheet.Kolommen)
                    {
                        // row counts Rijen and col counts Kolommen, giving the index for each
                        // cell.
                        Cell cell = sheet.Get(row, col, "");
                        namen.Add(Veld(cell.Waarde));
                        col++;
                    }
                    stream.Write(Encoding.UTF8.GetBytes(string.Join("\t", namen)));
                    stream.Write(Encoding.ASCII.GetBytes("\r\n"));
                    row++;
                }
            }
        }
    }
}
