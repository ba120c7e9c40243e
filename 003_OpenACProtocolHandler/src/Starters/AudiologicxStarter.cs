/*
 * Starts the AudiologicX program for one patient. Start downloads JSON metadata from the request's
 * DataUrl and deserializes it into AudiologicxMetadata. It then builds a command line from the
 * action, the patient number and the request's user, runs the executable and waits for it to exit.
 * Each failing stage produces an Error result with a message, and a non-zero exit code is reported
 * with its value.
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

namespace OpenACProtocolHandler.Starters
{
    public class AudiologicxStarter : IApplicatieStarter
    {
        public Result Start(ProtocolArgument args, WindowsLogger? logger = null)
        {
            var result = new Result();
            var url = args.DataUrl ?? string.Empty;
            logger.LogDebug(url);
            HttpClient httpClient;
            try
            {
                // If no HTTP client can be obtained for this URL, the start ends here with the
                // exception message as its result.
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
            // The GET and the body read block on .Result, and the body is deserialized whatever
            // the status code.
            var response = httpClient.GetAsync(url).Result;
            var json = response.Content.ReadAsStringAsync().Result;
            var audiologicxMetadata = JsonConvert.DeserializeObject<AudiologicxMetadata>(json);

            if (audiologicxMetadata != null)
            {
                var executable = audiologicxMetadata.ExecutableFilePath;
                // With Actie open, Patientnummer 123 and User u1 the arguments are: -action:open
                // -patientid:123 -userid:u1.
                var parameters = $"-action:{audiologicxMetadata.Actie} -patientid:{audiologicxMetadata.Patientnummer} -userid:{args.User}";
                ProcessStartInfo ps = new ProcessStartInfo("\"" + executable + "\"", parameters ?? "");
                ps.RedirectStandardOutput = true;
                ps.UseShellExecute = false;
                ps.CreateNoWindow = false;

                try
                {
                    using Process p = new Process();
                    p.StartInfo = ps;
                    p.Start();
                    // Standard output is read to the end before WaitForExit, so a child that fills
                    // the redirected pipe cannot stall while this process waits for it.
                    p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    if (p.ExitCode != 0)
                    {
                        result.Code = ResultCode.Error;
                        result.Message = $"AudiologicX exit code: {p.ExitCode}";
                    }
                }
                catch (Exception ex)
                {
                    result.Code = ResultCode.Error;
                    result.Message = ex.Message;
                }
            }
            else
            {
                result.Code = ResultCode.Error;
                result.Message = "Audiologicx wordt niet gestart omdat patientnummer en actie niet bekend zijn.";
            }

            return result;
        }
    }
}
