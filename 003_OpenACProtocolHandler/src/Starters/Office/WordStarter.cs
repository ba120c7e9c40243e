/*
 * Opens Word documents or exports them to PDF through the Word COM wrapper, using the request's
 * filename in both cases; Export writes the PDF beside the source file.
 */
using System;
using Microsoft.Extensions.Logging;
using OfficeCOM.Word;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;

namespace OpenACProtocolHandler.Starters.Office
{
    public class WordStarter : IApplicatieStarter, IPdfExporter
    {
        public Result Export(ProtocolArgument args)
        {
            WordCOM word = new WordCOM();
            var inputFilePath = args.GetFilename();
            // The output path drops any query string and swaps the extension, so b.docx?t=1
            // becomes b.pdf.
            return word.ExportToPdf(inputFilePath, Path.ChangeExtension(inputFilePath.Split('?')[0], ".pdf"));
        }

        public Result Start(ProtocolArgument args, WindowsLogger? logger = null)
        {
            WordCOM word = new WordCOM();

            Result result = word.Open(args.GetFilename());

            return result;
        }
    }
}
