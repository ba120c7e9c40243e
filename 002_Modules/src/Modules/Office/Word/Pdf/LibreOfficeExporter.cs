/*
 * Converts a document to PDF by running LibreOffice as a child process in the destination's folder
 * and moving the produced file to the requested path; problems end up in the returned Result
 * instead of being thrown.
 */
using OpenACInterface;
using OpenACInterface.Koppelingen.Types;
using System.Diagnostics;

namespace Office.PdfExport.LibreOffice
{
    public class LibreOfficeExporter : IPdfExporter
    {
        string _libreOfficePath = "";

        #region |  Init  |

        public LibreOfficeExporter(string libreOfficePath)
        {
            this._libreOfficePath = libreOfficePath;
        }

        #endregion

        #region |  IPdfExporter  |

        public Result ExportToPdf(string source, string destination)
        {
            var result = new Result();
            var psi = new ProcessStartInfo($"\"{_libreOfficePath}\"");
            psi.ArgumentList.Add("--convert-to");
            psi.ArgumentList.Add("pdf");
            psi.ArgumentList.Add("--nologo");
            psi.ArgumentList.Add(source);
            psi.RedirectStandardOutput = true;
            psi.UseShellExecute = false;
            psi.CreateNoWindow = true;
            psi.EnvironmentVariables["OPENAC_OPEN_FILE"] = source;

            // Conversion output lands in this directory, which is why it is the destination's
            // folder.
            psi.WorkingDirectory = Path.GetDirectoryName(destination);
            try
            {
                using var proc = new Process { StartInfo = psi };
                proc.Start();
                proc.WaitForExit();
                // A nonzero exit code marks the result as an error and nothing is moved.
                if (proc.ExitCode != 0)
                {
                    result.Code = ResultCode.Error;
                    result.Message = $"{_libreOfficePath} exit code: {proc.ExitCode}";
                }
                else
                {
                    // LibreOffice schrijft <naam van de bron>.pdf in de werkmap
                    var pdf = Path.Combine(psi.WorkingDirectory, Path.GetFileNameWithoutExtension(source) + ".pdf");
                    // The output is named after the source, so it is moved, overwriting, only when
                    // that differs from the destination: source "a.docx" with destination
                    // "/out/b.pdf" yields "/out/a.pdf", moved to "/out/b.pdf".
                    if (Path.GetFullPath(pdf) != Path.GetFullPath(destination)) File.Move(pdf, destination, true);
                }
            }
            catch (Exception ex)
            {
                // Start, wait or move failures become an error result carrying the exception
                // message.
                result.Code = ResultCode.Error;
                result.Message = ex.Message;
            }
            return result;
        }
    }
    #endregion
}
