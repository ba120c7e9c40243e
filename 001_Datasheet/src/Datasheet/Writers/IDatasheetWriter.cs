/*
 * Declares chart and cell-format options and the writer contract: write one sheet or a sequence of
 * sheets to a stream.
 */
using System.Collections.Generic;
using System.IO;

namespace Datasheet
{
    public enum ChartType
    {
        Line,
        Bar,
        Pie,
        Doughnut
    }
    public enum CellFormat
    {
        cfString,
        cfInteger,
        cfPercent,
        cfDecimal,
        cfCurrency,
        cfDate
    }
    /// <summary>
    /// Schrijft een datasheet weg
    /// </summary>
    public interface IDatasheetWriter
    {
        /// <summary>
        /// Each shown writer forwards this to the sequence overload.
        /// </summary>
        void Write(Datasheet sheet, Stream stream);
        void Write(IEnumerable<Datasheet> sheets, Stream stream);
    }
}
