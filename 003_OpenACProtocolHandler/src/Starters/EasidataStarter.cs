/*
 * Starts EasiData for one patient, passing measurement XML through a file and saving the edited
 * XML back. Start refuses to run while an EasiDataNoah4 process exists. It then fetches JSON
 * metadata from DataUrl, writes the metadata's Xml string to openac.xml in the roaming
 * application-data folder, and launches the executable with the patient number, the EasiData id
 * and that path. After an exit code of 0 the file is read back into the metadata and the whole
 * object is posted to DataUrl; a reply other than 200, a non-zero exit or an exception gives an
 * Error result. The XML file is deleted at the end.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Api;
using OpenACProtocolHandler.Interfaces;
using OpenACProtocolHandler.Modules;
using System.Diagnostics;
using System.IO;
using System.Net.Http.Headers;
using System.Text;
using System.Xml;

namespace OpenACProtocolHandler.Starters
{
    public class EasidataStarter : IApplicatieStarter
    {
        public Result Start(ProtocolArgument args, WindowsLogger? logger = null)
        {
            var result = new Result();
            logger.LogDebug($"EasidataStarter, aantal instanties = {Process.GetProcessesByName("EasiDataNoah4").Length}");
            // Any running EasiDataNoah4 process makes this start return an error before anything
            // is downloaded.
            if (Process.GetProcessesByName("EasiDataNoah4").Length > 0)
            {
                result.Code = ResultCode.Error;
                result.Message = "Vorige sessie van EasiData is nog running. Sluit eerst de vorige sessie a.u.b!";
                return result;
            }

            string url = args.DataUrl ?? string.Empty;
            logger.LogDebug("EasidataStarter, url = " + url);

            HttpClient httpClient;
            try
            {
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
            var easidataMetadata = JsonConvert.DeserializeObject<EasidataMetadata>(json);
            // The path is fixed, so every start writes and later deletes the same openac.xml file.
            easidataMetadata.XmlPad = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "openac.xml");

            XmlDocument xdoc = new XmlDocument();
            // LoadXml throws on malformed XML; that exception leaves this method before the file
            // is written, and Program turns it into an Error result.
            xdoc.LoadXml(easidataMetadata.Xml);
            xdoc.Save(easidataMetadata.XmlPad);

            string executable = easidataMetadata.ExecutableFilePath;
            // With Patientnummer 123 and EasidataId 45 the argument string is 123;45; followed by
            // the full XML path.
            string parameters = $"{easidataMetadata.Patientnummer};{easidataMetadata.EasidataId};{easidataMetadata.XmlPad}";
            ProcessStartInfo ps = new ProcessStartInfo("\"" + executable + "\"", parameters ?? "");
            ps.RedirectStandardOutput = true;
            ps.UseShellExecute = false;
            ps.CreateNoWindow = false;

            try
            {
                using Process p = new Process();
                p.StartInfo = ps;
                p.Start();
                p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    result.Code = ResultCode.Error;
                    result.Message = $"EasiData exit code: {p.ExitCode}";
                }
                else
                {
                    // opslaan van metingen
                    easidataMetadata.Xml = File.ReadAllText(easidataMetadata.XmlPad);
                    var response2 = httpClient.PostAsync(args.DataUrl ?? "", new StringContent(JsonConvert.SerializeObject(easidataMetadata), Encoding.UTF8, "application/json")).Result;
                    if (response2.StatusCode != System.Net.HttpStatusCode.OK)
                    {
                        result.Code = ResultCode.Error;
                        result.Message = "Opslaan bijgewerkte Easidata meting '" + (args.DataUrl ?? "") + "' is niet gelukt.";
                    }
                }
            }
            catch (Exception ex)
            {
                result.Code = ResultCode.Error;
                result.Message = "EasidataStarter exception: " + ex.Message + " " + executable;
            }

            // Runs after both a successful and a failed process step, but not when an exception
            // was thrown before that step.
            File.Delete(easidataMetadata.XmlPad);

            return result;
        }
    }
}
