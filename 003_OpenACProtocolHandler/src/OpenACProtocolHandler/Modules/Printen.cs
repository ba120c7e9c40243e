/*
 * Reports the installed Windows printers to the server and fetches label data for label printing.
 * GetPrinters builds the list with the default printer marked, SendPrinters posts it as JSON over
 * a bearer-token client with optional debug logging, and GetLabelData downloads a datasheet that
 * BrotherLabelPrinter fills its templates from. Every HTTP call blocks on its task and throws on a
 * non-success status.
 */
using Datasheet;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Api;
using System.Diagnostics;
using System.Drawing.Printing;
using System.Net.Http;
using System.Text;

namespace OpenACProtocolHandler.Modules
{
	public class Printen
	{
		public static Printers GetPrinters()
		{
			var result = new Printers();

			var printDocument = new PrintDocument();

			// Stays empty when the settings do not report a default printer, so then no item gets
			// IsDefault.
			string defaultPrinter = "";
			if(printDocument.PrinterSettings.IsDefaultPrinter)
				defaultPrinter = printDocument.PrinterSettings.PrinterName;

			foreach(string printer in PrinterSettings.InstalledPrinters)
			{
				var name = printer.ToString();
				result.Items.Add(new Printer()
				{
					Name = name,
					IsDefault = name.Equals(defaultPrinter)
				});
			}

			return result;
		}

		public static void SendPrinters(ProtocolArgument args, ILogger logger)
		{
			var debug = false;
			// Debug logging is on when the debug switch is passed or a debugger is attached;
			// otherwise one information line notes that the switch is absent.
			if(args.HasSwitch("debug") || Debugger.IsAttached)
			{
				debug = true;
			}
			else
			{
				logger.LogInformation("SendPrinters(): Debug switch not present.");
			}

			var printers = Modules.Printen.GetPrinters();
			printers.Username = args.User;

			// This client carries a bearer token and is handed the logger.
			var client = Client.Get(args.DataUrl, true, logger);

			if(debug)
			{
				logger.LogDebug("SendPrinters() args.DataUrl: " + args.DataUrl);
			}

			using(var request = new HttpRequestMessage(HttpMethod.Post, args.DataUrl))
			{
				var json = JsonConvert.SerializeObject(printers);
				if(debug)
				{
					logger.LogDebug("SendPrinters() json: " + json);
				}

				using(var stringContent = new StringContent(json, Encoding.UTF8, "application/json"))
				{
					request.Content = stringContent;
					if(debug)
					{
						logger.LogDebug("SendPrinters() stringContent: " + stringContent.ToString());
					}

					using(var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result)
					{
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		public static Datasheet.Datasheet GetLabelData(string url, WindowsLogger logger)
		{
			// Callers may pass a null logger, so every log call here is guarded.
			if(logger != null)
			{
				logger.LogDebug("GetLabelData(), url = " + url);
			}

			var client = Client.Get(url);

			Datasheet.Datasheet result = null;

			using(var request = new HttpRequestMessage(HttpMethod.Get, url))
			{
				using(var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result)
				{
					response.EnsureSuccessStatusCode();

					var json = response.Content.ReadAsStringAsync().Result;
					if(logger != null)
					{
						logger.LogDebug("GetLabelData(), json = " + json);
					}

					result = JsonConvert.DeserializeObject<Datasheet.Datasheet>(json);
				}
			}

			return result;
		}
	}
}
