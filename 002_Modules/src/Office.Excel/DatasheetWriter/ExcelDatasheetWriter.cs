/*
 * Writes Datasheets into an EPPlus workbook on the given stream, one worksheet per datasheet, and
 * saves once after all of them are written. Each sheet is laid out top-down: optional key/value
 * header lines, an optional row of column names, optional row labels in column 1, then the cell
 * grid with its formats, merges and colours, then the column widths and finally doughnut charts.
 * rowStart and colStart move as each optional block is added, so the grid, the frozen panes and
 * the widths all share one origin.
 */
using Datasheet;
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;
using OfficeOpenXml.Style;
using System.Drawing;

namespace Office.Excel.DatasheetWriter;

public class ExcelDatasheetWriter : IDatasheetWriter
{
    public void Write(Datasheet.Datasheet sheet, Stream stream)
    {
        Write(new List<Datasheet.Datasheet>
        {
            sheet
        }, stream);
    }

    public void Write(IEnumerable<Datasheet.Datasheet> sheets, Stream stream)
    {
		using var excelPackage = new ExcelPackage(stream);

        foreach (Datasheet.Datasheet datasheet in sheets)
        {
            var rowStart = 1;
            var colStart = 1;

            var workSheet = excelPackage.Workbook.Worksheets.Add(datasheet.Naam);
            var rowOffset = 0;

            if (datasheet.HeaderKeys.Count > 0)
            {
                // The header value starts in column 2 and is merged across the remaining columns;
                // for example, 5 datasheet columns merge columns 2 to 5, and 2 or fewer columns
                // give no merge.
                int mergeSize = datasheet.Kolommen.Count - 2;
                foreach (var hkey in datasheet.HeaderKeys)
                {
                    workSheet.Cells[rowStart, colStart].Value = hkey;
                    workSheet.Cells[rowStart, colStart].Style.Font.Bold = true;

                    workSheet.Cells[rowStart, colStart + 1].Value = datasheet.GetHeader(hkey);

                    if (mergeSize > 0)
                    {
                        workSheet.Cells[rowStart, colStart + 1, rowStart, colStart + 1 + mergeSize].Merge = true;
                    }

                    rowStart++;
                }
                // Leaves one blank row after the header block.
                rowStart++;
            }

            if (datasheet.XAsAfbeelden)
            {
                // Column names shift one column right when row labels will occupy column 1.
                int colOffset = datasheet.YAsAfbeelden ? 1 : 0;
                for (int i = 0; i < datasheet.Kolommen.Count; i++)
                {
                    var kolom = datasheet.Kolommen[i];
                    workSheet.Cells[rowStart, colStart + colOffset + i].Value = kolom.Naam;
                    workSheet.Cells[rowStart, colStart + colOffset + i].Style.Font.Bold = true;
                }
                rowStart++;
            }

            if (datasheet.YAsAfbeelden)
            {
                for (int i = 0; i < datasheet.Rijen.Count; i++)
                {
                    var rij = datasheet.Rijen[i];
                    workSheet.Cells[rowStart + i, colStart].Value = rij.Naam;
                    workSheet.Cells[rowStart + i, colStart].Style.Font.Bold = true;
                }
                workSheet.Column(1).AutoFit();
                // Data now starts in column 2, after the row labels.
                colStart++;
            }

			// Freezes everything above and to the left of the first data cell.
			workSheet.View.FreezePanes(rowStart, colStart);

            foreach (var rij in datasheet.Rijen)
            {
                var thisRow = rowOffset + rowStart;
                var colPos = 0;

                foreach (var kolom in datasheet.Kolommen)
                {
                    var thisCol = colPos + colStart;

                    Cell cell = datasheet.Get(rowOffset, colPos);

                    workSheet.Cells[thisRow, thisCol].Value = cell.Waarde;
                    workSheet.Cells[thisRow, thisCol].Style.Font.Bold = cell.Attr.Bold;
                    workSheet.Cells[thisRow, thisCol].Style.Font.Italic = cell.Attr.Italic;
                    // Formats not listed keep the default number format. For example, Decimals 2
                    // gives "0.00%" and "#,##0.00", and Decimals 0 gives "0%" and "#,##0".
                    switch (cell.Attr.Format)
                    {
                        case CellFormat.cfInteger:
                            workSheet.Cells[thisRow, thisCol].Style.Numberformat.Format = "0";
                            break;
                        case CellFormat.cfPercent:
                            workSheet.Cells[thisRow, thisCol].Style.Numberformat.Format = "0" + (cell.Attr.Decimals > 0 ? "." : "") + string.Join("", Enumerable.Repeat("0", cell.Attr.Decimals)) + "%";
                            break;
                        case CellFormat.cfDecimal:
                            workSheet.Cells[thisRow, thisCol].Style.Numberformat.Format = "#,##0" + (cell.Attr.Decimals > 0 ? "." : "") + string.Join("", Enumerable.Repeat("0", cell.Attr.Decimals));
                            break;
                        case CellFormat.cfCurrency:
                            workSheet.Cells[thisRow, thisCol].Style.Numberformat.Format = "€#,##0.00";
                            break;
                        case CellFormat.cfDate:
                            workSheet.Cells[thisRow, thisCol].Style.Numberformat.Format = "dd-MM-yyyy";
                            break;
                    }
                    // The colour string is parsed as an HTML colour; only coloured cells get the
                    // solid fill and the thin light-grey bottom and right borders.
                    if (!string.IsNullOrWhiteSpace(cell.Attr.Achtergrondkleur))
                    {
                        workSheet.Cells[thisRow, thisCol].Style.Fill.PatternType = ExcelFillStyle.Solid;
                        workSheet.Cells[thisRow, thisCol].Style.Fill.BackgroundColor.SetColor(ColorTranslator.FromHtml(cell.Attr.Achtergrondkleur));

                        // Set bottom and right border.
                        workSheet.Cells[thisRow, thisCol].Style.Border.Bottom.Style = ExcelBorderStyle.Thin;
                        workSheet.Cells[thisRow, thisCol].Style.Border.Bottom.Color.SetColor(Color.LightGray);
                        workSheet.Cells[thisRow, thisCol].Style.Border.Right.Style = ExcelBorderStyle.Thin;
                        workSheet.Cells[thisRow, thisCol].Style.Border.Right.Color.SetColor(Color.LightGray);
                    }

                    if (cell.Attr.Colspan > 1)
                    {
                        // A Colspan of 3 at column 4 merges columns 4 to 6.
                        workSheet.Cells[thisRow, thisCol, thisRow, thisCol + cell.Attr.Colspan - 1].Merge = true;
                    }

                    colPos++;
                }
                rowOffset++;
            }

            for (int i = 0; i < datasheet.Kolommen.Count; i++)
            {
                var kolom = datasheet.Kolommen[i];
                // A width of 1 or less means auto-fit to the content; any larger value is used as
                // the column width.
                if (kolom.Breedte <= 1)
                {
                    workSheet.Column(i+colStart).AutoFit();
                } else
                {
                    workSheet.Column(i+colStart).Width = kolom.Breedte;
                }
            }

            // Row offset added to chart positions and series ranges; it is one higher when the
            // column-name row is present.
            int topCharts = datasheet.Headers.Count + 2;
            if (datasheet.XAsAfbeelden) topCharts++;

			int colOffsetCharts = 1;
            // Start row of the previous chart; the initial -100 leaves the first chart in place
            // unless its buffer exceeds its row plus 100.
            int vorigeRijStart = -100;

			foreach (var chart in datasheet.Charts)
            {
                // Rough number of rows the chart covers; for example, a height of 300 with a
                // default row height of 15 gives 300 / 18 = 16 rows.
                int rijBuffer = (int)(chart.Dimensions.Height / (workSheet.DefaultRowHeight + 3));

				ExcelDoughnutChart xlChart = workSheet.Drawings.AddChart(chart.Name, eChartType.Doughnut) as ExcelDoughnutChart;

                int rijStart = chart.Position.Row + topCharts;
                // A chart that starts fewer than rijBuffer rows after the previous one is pushed
                // down to the previous start plus rijBuffer.
                if ((rijStart - vorigeRijStart) < rijBuffer) rijStart = vorigeRijStart + rijBuffer;
                vorigeRijStart = rijStart;
				xlChart.SetPosition(rijStart, chart.Position.RowOffsetPixels, chart.Position.Col, chart.Position.ColOffsetPixels);
				xlChart.SetSize(chart.Dimensions.Width, chart.Dimensions.Height);

				List<string> uitY = new List<string>();
				List<string> uitX = new List<string>();
                foreach (var serie in chart.Series)
                {
					// The first series with an empty or inverted Y or X range ends the loop, so
					// any later series are ignored.
					if (serie.YRange.FromRow >= serie.YRange.ToRow) break;
					if (serie.XRange.FromRow >= serie.XRange.ToRow) break;

                    // Ranges are shifted by topCharts rows and one column, then turned into
                    // A1-style ranges such as "B5:B9".
                    uitY.Add(ExcelCellBase.GetAddress(serie.YRange.FromRow + topCharts, serie.YRange.FromCol + colOffsetCharts, serie.YRange.ToRow + topCharts, serie.YRange.ToCol + colOffsetCharts));
					uitX.Add(ExcelCellBase.GetAddress(serie.XRange.FromRow + topCharts, serie.XRange.FromCol + colOffsetCharts, serie.XRange.ToRow + topCharts, serie.XRange.ToCol + colOffsetCharts));
				}

                // A chart with no usable range is removed again.
                if (uitY.Count == 0 || uitX.Count == 0)
                {
                    workSheet.Drawings.Remove(xlChart);
                    continue;
                }

                var rangeY = string.Join(',', uitY);
                var rangeX = string.Join(',', uitX);

				// All Y ranges joined by commas form one multi-range series, with the joined X
				// ranges as its categories.
				xlChart.Series.Add(workSheet.Cells[rangeY], workSheet.Cells[rangeX]);
				xlChart.Title.Text = chart.Title;
                xlChart.DataLabel.ShowCategory = false;
                xlChart.DataLabel.ShowPercent = false;
                xlChart.DataLabel.ShowLeaderLines = true;
                xlChart.Style = eChartStyle.Style2;
                xlChart.Legend.Position = eLegendPosition.Bottom;

			}
        }
        excelPackage.Save();
    }
}
