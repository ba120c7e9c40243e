/*
 * Chooses the print implementation for a protocol request from its file extension. The requested
 * device is looked up among the installed printers, with the default printer as fallback. Word and
 * Excel formats need one of the two to exist, while lbx label files get a Brother label printer
 * either way. Every other extension, aicx and cicx included, yields null, which Program reports as
 * having no print implementation.
 */
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;
using OpenACProtocolHandler.PrintImplementaties.Brother;
using OpenACProtocolHandler.PrintImplementaties.Office;

namespace OpenACProtocolHandler.PrintImplementaties
{
    public class PrintImplementatie
    {
        public static IPrintImplementatie? Get(ProtocolArgument args)
        {
            string device = args.Device;
            var printers = Printen.GetPrinters();
            // The resolved printer only decides whether an Office printer is returned; it is not
            // passed on, and the printer object works from args alone.
            Printer? printer = printers.Get(device);
            if (printer == null)
            {
                printer = printers.Default;
            }

            switch (args.Extensie)
            {
                case "dot":
                case "doc":
                case "dotx":
                case "dotm":
                case "docx":
                case "docm":
                    if (printer == null)
                    {
                        return null;
                    }
                    return new WordPrinter(args);
                case "xlt":
                case "xls":
                case "csv":
                case "tsv":
                case "xltx":
                case "xltm":
                case "xlsx":
                case "xlsm":
                    if (printer == null)
                    {
                        return null;
                    }
                    return new ExcelPrinter(args);
                case "aicx":
                case "cicx":
                    return null;
                case "lbx":
                    return new BrotherLabelPrinter(args);
                default:
                    return null;
            }
        }
    }
}
