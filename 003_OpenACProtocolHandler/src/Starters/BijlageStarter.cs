using Microsoft.Extensions.Logging;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;
using System.Diagnostics;
using System.IO;

namespace OpenACProtocolHandler.Starters
{
    public class BijlageStarter : IApplicatieStarter
    {
        private static readonly string _tempFilePrefix = "openacprotocolhandler-";

        public Result Start(ProtocolArgument args, WindowsLogger? logger = null)
        {
            var result = new Result();
            string filename = "";
            try
            {
                var useWebdav = false;
                filename = args.GetFilename();
                if (filename.StartsWith("http"))
                {
                    useWebdav = true;
                }

                logger.LogDebug("filename (origineel): [" + filename + "]");
                if (useWebdav)
                {
                    var uri = new Uri(filename.Replace("\\", "/"));
                    var ssl = uri.Scheme == "https" ? "@SSL" : "";
                    var path = Uri.UnescapeDataString(uri.AbsolutePath).Replace("/", "\\").TrimStart('\\');
                    filename = $"\\\\{uri.Host}{ssl}@{uri.Port}\\DavWWWRoot\\{path}";
                }
                else
                {
                    filename = filename.Replace("file:///", "").Replace("/", "\\");
                }

                logger.LogDebug("filename (aangepast): [" + filename + "]");
                // wat Windows als programma uitvoert (PATHEXT) wordt niet gestart
                var programmas = (Environment.GetEnvironmentVariable("PATHEXT") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries);
                // Path.GetExtension keeps the dot, which matches PATHEXT entries such as .EXE, and
                // the comparison ignores case, so x.exe is refused as well.
                if (programmas.Contains(Path.GetExtension(filename), StringComparer.OrdinalIgnoreCase))
                {
                    throw new Exception($"'{filename}' is een programma en wordt niet geopend");
                }
                Process p = new();
                p.StartInfo = new ProcessStartInfo(filename)
                {
                    UseShellExecute = true
                };
                p.Start();
            }
            catch (Exception ex)
            {
                result.Code = ResultCode.Error;
                // The message is appended to, ending with a line break, and the start error is
                // logged only at debug level.
                result.Message += ex.Message + Environment.NewLine;
                logger.LogDebug("Error starting process voor " + filename + ":\n" + ex.Message);
            }

            SchoonTemp();

            return result;
        }

        private static void SchoonTemp()
        {
            try
            {
                // Each delete failure is ignored on its own, so one locked file does not stop the
                // remaining deletions.
                foreach (var f in Directory.EnumerateFiles(Path.GetTempPath(), _tempFilePrefix + "*"))
                {
                    try
                    {
                        File.Delete(f);
                    }
                    catch
                    {
                        // doe niets
                    }
                }
            }
            catch
            {
                // doe niets
            }
        }
    }
}
