/*
 * Starts the Decos program for one measurement and stores the metadata back afterwards. Start
 * fetches JSON from the request's DataUrl, deserializes it into DecosMetadata, and launches the
 * executable with the user, patient and accession number. When the program exits with code 0, the
 * same metadata object is posted back as JSON to DataUrl. Any other exit code, a reply other than
 * 200, or an exception gives an Error result.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Api;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;
using System.Diagnostics;
using System.Net.Http.Headers;
using System.Text;

namespace OpenACProtocolHandler.Starters
{
    public class DecosStarter : IApplicatieStarter
    {
        public Result Start(ProtocolArgument args, WindowsLogger? logger = null)
        {
            var result = new Result();
            string url = args.DataUrl ?? string.Empty;
            logger.LogDebug(url);
            HttpClient httpClient;
            try
            {
                // If no HTTP client can be obtained, the start ends early with the exception
                // message.
                httpClient = Client.Get(url);
            }
            catch (Exception e)
            {
                result.Code = ResultCode.Error;
                result.Message = e.Message;
                return result;
            }
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.UserAgent.Clear();
            httpClient.DefaultRequestHeaders.Add("User-Agent", "OpenAC");
            var response = httpClient.GetAsync(url).Result;
            var json = response.Content.ReadAsStringAsync().Result;
            logger.LogDebug(json);
            var decosMetadata = JsonConvert.DeserializeObject<DecosMetadata>(json);
            string executable = decosMetadata.ExecutableFilePath;
            // With UserName u1, Patientnummer 123 and AccessionNumber 9 the arguments are: /Uu1
            // /P123 /A9.
            string parameters = $"/U{decosMetadata.UserName} /P{decosMetadata.Patientnummer} /A{decosMetadata.AccessionNumber}";

            ProcessStartInfo ps = new ProcessStartInfo("\"" + executable + "\"", parameters ?? "");
            ps.RedirectStandardOutput = true;
            ps.UseShellExecute = false;
            ps.CreateNoWindow = false;

            try
            {
                using Process p = new Process();
                p.StartInfo = ps;
                p.Start();
                // Output is read to the end before WaitForExit, so a full redirected pipe cannot
                // hold up the wait.
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    result.Code = ResultCode.Error;
                    result.Message = $"Decos exit code: {p.ExitCode}";
                }
                else
                {
                    // opslaan van metingen
                    var response2 = httpClient.PostAsync(args.DataUrl ?? "", new StringContent(JsonConvert.SerializeObject(decosMetadata), Encoding.UTF8, "application/json")).Result;
                    if (response2.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        result.Code = ResultCode.Error;
                        result.Message = "Opslaan bijgewerkte Decos meting '" + (args.DataUrl ?? "") + "' is niet gelukt.";

                    }

                }
            }
            catch (Exception ex)
            {
                result.Code = ResultCode.Error;
                // The executable path is appended so the message shows which program was involved.
                result.Message = ex.Message + " " + executable;
            }

            return result;
        }
    }
}
