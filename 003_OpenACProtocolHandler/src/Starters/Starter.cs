/*
 * Maps a request's file extension to the application starter used by the open and pdf_export
 * commands. Word and Excel formats go to the Office starters, aicx and cicx to AudiologicX, easi
 * to EasiData and daw to Decos. Any other extension falls back to BijlageStarter, so Get never
 * returns null.
 */
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Starters.Office;

namespace OpenACProtocolHandler.Starters
{
    public class Starter
    {
        public static IApplicatieStarter? Get(ProtocolArgument args)
        {
            switch (args.Extensie)
            {
                case "dot":
                case "doc":
                case "dotx":
                case "dotm":
                case "docx":
                case "docm":
                    return new WordStarter();
                case "xlt":
                case "xls":
                case "csv":
                case "tsv":
                case "xltx":
                case "xltm":
                case "xlsx":
                    return new ExcelStarter();
                case "aicx":
                case "cicx":
                    return new AudiologicxStarter();
                case "easi":
                    return new EasidataStarter();
                case "daw":
                    return new DecosStarter();
                default:
                    return new BijlageStarter();

            }
        }
    }
}
