/*
 * Opens spreadsheets or exports them to PDF through the Excel COM wrapper. Export converts the
 * file at DataUrl to a PDF next to it; Start opens the request's filename in Excel.
 */
using Microsoft.Extensions.Logging;
using OfficeCOM.Excel;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;

namespace OpenACProtocolHandler.Starters.Office
{
    public class ExcelStarter : IApplicatieStarter, IPdfExporter
    {
        public Result Export(ProtocolArgument args)
        {
            ExcelCOM excel = new ExcelCOM();
            return excel.ExportToPdf(args.DataUrl, Path.ChangeExtension(args.DataUrl.Split('?')[0], ".pdf"));
        }

        public Result Start(ProtocolArgument args, WindowsLogger? logger = null)
        {
            ExcelCOM excel = new ExcelCOM();
            Result result = excel.Open(args.GetFilename());

            return result;
        }
    }
}
