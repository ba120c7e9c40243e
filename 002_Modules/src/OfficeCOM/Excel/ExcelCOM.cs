/*
 * Drives Excel through its automation objects, each call on a new Application run by
 * Automatisering.Voer, which turns an exception into an Error result. Print and ExportToPdf open
 * the workbook, act on it, close it unsaved and then quit Excel even on failure. Open has no quit
 * step, so Excel stays running and visible.
 */
using Microsoft.Office.Interop.Excel;
using Office.PdfExport;
using OpenACInterface.Koppelingen.Types;

namespace OfficeCOM.Excel
{
    /// <summary>
    /// Opent, print en exporteert Excel-werkmappen via het automatiseringsmodel van Excel
    /// </summary>
    public class ExcelCOM : IPdfExporter
    {
        public Result Open(string filename)
        {
            return Automatisering.Voer(new Application(), excel =>
            {
                excel.Visible = true;
                excel.Workbooks.Open(filename);
            });
        }

        public Result Print(string filename, string printer)
        {
            return Automatisering.Voer(new Application(), excel =>
            {
                // A null or empty printer keeps Excel's current active printer.
                if (!string.IsNullOrEmpty(printer))
                {
                    excel.ActivePrinter = printer;
                }
                var workbook = excel.Workbooks.Open(filename);
                workbook.PrintOut();
                // False closes the workbook without saving it.
                workbook.Close(false);
            }, excel => excel.Quit());
        }

        public Result ExportToPdf(string source, string destination)
        {
            return Automatisering.Voer(new Application(), excel =>
            {
                var workbook = excel.Workbooks.Open(source);
                workbook.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, destination);
                workbook.Close(false);
            }, excel => excel.Quit());
        }
    }
}
