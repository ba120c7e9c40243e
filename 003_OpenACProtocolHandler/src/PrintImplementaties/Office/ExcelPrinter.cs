/*
 * Prints a spreadsheet through the Excel COM wrapper. The constructor keeps the parsed protocol
 * argument, and Print sends its DataUrl to ExcelCOM and returns that call's result unchanged.
 */
using OfficeCOM.Excel;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;

namespace OpenACProtocolHandler.PrintImplementaties.Office
{
    public class ExcelPrinter: IPrintImplementatie
    {
        private ProtocolArgument _args;

        public ExcelPrinter(ProtocolArgument args)
        {
            this._args = args;
        }


        /// <summary>
        /// The logger parameter is not used here; a non-empty result message is only echoed to the
        /// console.
        /// </summary>
        public Result Print(WindowsLogger? logger)
        {
            ExcelCOM excel = new ExcelCOM();
            var result = excel.Print(_args.DataUrl, "");
            if (!string.IsNullOrEmpty(result.Message))
            {
                Console.WriteLine(result.Message);
            }
            return result;
        }
    }
}
