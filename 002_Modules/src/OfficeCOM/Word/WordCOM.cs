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
            return Voer(word =>
            {
                word.Visible = true;
                word.Documents.Open(filename);
            }, false);
        }

        public Result Print(string filename, string printer)
        {
            return Voer(word =>
            {
                if (!string.IsNullOrEmpty(printer))
                {
                    word.ActivePrinter = printer;
                }
                var document = word.Documents.Open(filename);
                document.PrintOut();
                document.Close(false);
            }, true);
        }

        public Result ExportToPdf(string source, string destination)
        {
            return Voer(word =>
            {
                var document = word.Documents.Open(source);
                document.ExportAsFixedFormat(destination, WdExportFormat.wdExportFormatPDF);
                document.Close(false);
            }, true);
        }

        private static Result Voer(Action<Application> actie, bool afsluiten)
        {
            var result = new Result();
            var word = new Application();
            try
            {
                actie(word);
            }
            catch (Exception ex)
            {
                result.Code = ResultCode.Error;
                result.Message = ex.Message;
            }
            finally
            {
                if (afsluiten)
                {
                    word.Quit();
                }
            }
            return result;
        }
    }
}
