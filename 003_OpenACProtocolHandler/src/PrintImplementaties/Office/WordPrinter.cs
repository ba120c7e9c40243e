/*
 * Prints a Word document through the Word COM wrapper. The constructor keeps the parsed protocol
 * argument, and Print sends its DataUrl to WordCOM and hands back that result.
 */
using Microsoft.Extensions.Logging;
using OfficeCOM.Word;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;

namespace OpenACProtocolHandler.PrintImplementaties.Office
{
    public class WordPrinter : IPrintImplementatie
    {
        private ProtocolArgument _args;

        public WordPrinter(ProtocolArgument args)
        {
            this._args = args;
        }


        public Result Print(WindowsLogger? logger)
        {
            WordCOM word = new WordCOM();
            var result = word.Print(_args.DataUrl, "");
            // Program passes a logger only in debug mode, so this trace line appears only then.
            if (logger != null)
            {
                logger.LogDebug($"Printen van {_args.DataUrl} met WordCOM: {result}");
            }
            // A non-empty message is also echoed to the console, whether or not a logger was
            // given.
            if (!string.IsNullOrEmpty(result.Message))
            {
                Console.WriteLine(result.Message);
            }
            return result;
        }
    }
}
