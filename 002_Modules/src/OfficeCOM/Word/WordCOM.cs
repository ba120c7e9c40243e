/*
 * Drives Word through its automation objects, a new Application per call, each wrapped by
 * Automatisering.Voer so failures come back as an Error result with Word's message. Print and
 * ExportToPdf close the document unsaved and quit Word afterwards, also after an exception; Open
 * leaves Word visible and running.
 */
using Microsoft.Office.Interop.Word;
using Office.PdfExport;
using OpenACInterface.Koppelingen.Types;

namespace OfficeCOM.Word
{
    /// <summary>
    /// Opent, print en exporteert Word-documenten via het automatiseringsmodel van Word
    /// </summary>
    public class WordCOM : IPdfExporter
    {
        public Result Open(string filename)
        {
            return Automatisering.Voer(new Application(), word =>
            {
                word.Visible = true;
                word.Documents.Open(filename);
            });
        }

        public Result Print(string filename, string printer)
        {
            return Automatisering.Voer(new Application(), word =>
            {
                // Without a printer name, the document prints on Word's current active printer.
                if (!string.IsNullOrEmpty(printer))
                {
                    word.ActivePrinter = printer;
                }
                var document = word.Documents.Open(filename);
                document.PrintOut();
                document.Close(false);
            }, word => word.Quit());
        }

        public Result ExportToPdf(string source, string destination)
        {
            return Automatisering.Voer(new Application(), word =>
            {
                var document = word.Documents.Open(source);
                // Word takes the output path first and the format second, the reverse of Excel's
                // ExportAsFixedFormat.
                document.ExportAsFixedFormat(destination, WdExportFormat.wdExportFormatPDF);
                document.Close(false);
            }, word => word.Quit());
        }
    }
}
