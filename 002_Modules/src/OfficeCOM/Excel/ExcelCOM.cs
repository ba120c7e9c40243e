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
            return Voer(excel =>
            {
                excel.Visible = true;
                excel.Workbooks.Open(filename);
            }, false);
        }

        public Result Print(string filename, string printer)
        {
            return Voer(excel =>
            {
                if (!string.IsNullOrEmpty(printer))
                {
                    excel.ActivePrinter = printer;
                }
                var workbook = excel.Workbooks.Open(filename);
                workbook.PrintOut();
                workbook.Close(false);
            }, true);
        }

        public Result ExportToPdf(string source, string destination)
        {
            return Voer(excel =>
            {
                var workbook = excel.Workbooks.Open(source);
                workbook.ExportAsFixedFormat(XlFixedFormatType.xlTypePDF, destination);
                workbook.Close(false);
            }, true);
        }

        private static Result Voer(Action<Application> actie, bool afsluiten)
        {
            var result = new Result();
            var excel = new Application();
            try
            {
                actie(excel);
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
                    excel.Quit();
                }
            }
            return result;
        }
    }
}
