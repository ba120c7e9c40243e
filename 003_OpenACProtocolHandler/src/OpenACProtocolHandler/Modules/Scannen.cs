/*
 * Drives scanning over WIA and sends the results to the server. Scan finds the device and fetches
 * its configuration by a base64 device id. It then adjusts the resolution, picks feeder or flatbed
 * and applies color, batch, duplex and resolution settings. Each scanned page then goes out as PNG
 * through SendScan. ScanDummy replays JPEG files from disk through the same SendScan, and
 * SendScanners reports the scanner list. Failures in property setting and sending are logged and
 * the run goes on, so the page count is of pages handled, not pages delivered.
 */
using bpac;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Api;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Text;
using WIA;

namespace OpenACProtocolHandler.Modules
{
	public partial class Scannen
	{
		/// <summary>
		/// Posts the scanner list from GetScanners, tagged with the user, to the data URL and
		/// throws on a non-success status.
		/// </summary>
		public static void SendScanners(ProtocolArgument args)
		{
			Scanners scanners = GetScanners();
			scanners.Username = args.User;

			var client = Client.Get(args.DataUrl);

			using(var request = new HttpRequestMessage(HttpMethod.Post, args.DataUrl))
			{
				using(var stringContent = new StringContent(JsonConvert.SerializeObject(scanners), Encoding.UTF8, "application/json"))
				{
					request.Content = stringContent;

					using(var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result)
					{
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}

		/// <summary>
		/// Builds the config URL from the scan data URL and returns the server's ScanConfig, or
		/// null on any failure; Scan then falls back to a default ScanConfig.
		/// </summary>
		public static ScanConfig GetScanConfig(ProtocolArgument args, string id)
		{
			ScanConfig result = null;

			try
			{
				var json = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(id));
				var url = args.DataUrl.Split("?")[0].Replace("/api/scannen/scan", "/api/scannen/config/" + json);

				url = url + "?username=" + args.User;

				// This request goes out without the bearer header.
				using var client = Client.Get(url, false);
				using(var request = new HttpRequestMessage(HttpMethod.Get, url))
				{
					using(var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result)
					{
						response.EnsureSuccessStatusCode();

						json = response.Content.ReadAsStringAsync().Result;
						result = JsonConvert.DeserializeObject<ScanConfig>(json);
					}
				}
			}
			catch(Exception exc)
			{

			}

			return result;
		}

		public static void SetProperties(WIA.Device scanner, ScanConfig config)
		{
			// WIA item collections are 1-based, so this is the device's first item.
			WIA.Item scannerItem = scanner.Items[1];

			try
			{
				SetItem(scannerItem, ScanProperties.HorizontalScanResolutionDpi, config.Resolution);
			}
			catch(Exception exc)
			{
				// Rethrows with a message that names the resolution and includes the original
				// exception text.
				throw new Exception($"Kan de horizontale resolutie niet instellen op {config.Resolution}. Oorspronkelijke fout: {exc}");
			}

			try
			{
				SetItem(scannerItem, ScanProperties.VerticalScanResolutionDpi, config.Resolution);
			}
			catch(Exception exc)
			{
				throw new Exception($"Kan de verticale resolutie niet instellen op {config.Resolution}. Oorspronkelijke fout: {exc}");
			}
		}

		public static int ScanDummy(ProtocolArgument args, Microsoft.Extensions.Logging.ILogger logger)
		{
			var pageCount = 0;

			// Reads every .jpg in Bestanden/Scandummy beside the executing assembly; if that
			// folder is missing, EnumerateFiles throws.
			var files = Directory.EnumerateFiles(Path.Join(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Bestanden/Scandummy"), "*.jpg");
			foreach(var file in files)
			{
				var imageAsBytes = File.ReadAllBytes(file);
				try
				{
					SendScan(args, imageAsBytes);
				}
				catch(System.Exception exc)
				{
					logger.LogError($"Fout bij het versturen van de scan: {exc}");
				}
				// Counted even when the send failed.
				pageCount++;
			}

			return pageCount;
		}

		public static int Scan(ProtocolArgument args, Microsoft.Extensions.Logging.ILogger logger)
		{
			var pageCount = 0;

			// Without matching device info nothing is scanned and 0 is returned.
			var scanner = GetDeviceInfo(args.Device);
			if(scanner == null)
			{
				return pageCount;
			}

			var config = GetScanConfig(args, scanner.DeviceID);
			if(config == null)
			{
				config = new ScanConfig();
			}

			WIA.Device wiaDevice = scanner.Connect();
			// The configured resolution is adjusted against the connected WIA device before it is
			// applied to the NAPS2 item below.
			config.Resolution = NormalizeResolution(wiaDevice, config.Resolution, logger);

			using(var deviceManager = new NAPS2.Wia.WiaDeviceManager())
			{
				using(var device = deviceManager.FindDevice(args.Device))
				{
					if( device == null)
					{
						return pageCount;
					}

					var useFeeder = true;
					NAPS2.Wia.WiaItem scanSource = null;
					// The feeder is used only when the config asks for "feeder", the device
					// supports one and a Feeder sub-item exists; otherwise the flatbed is tried.
					if(config.Source.Equals("feeder") && device.SupportsFeeder())
					{
						scanSource = device.FindSubItem("Feeder");
					}

					if(scanSource == null)
					{
						useFeeder = false;
						scanSource = device.FindSubItem("Flatbed");
						logger.LogDebug("Scannen vanaf de glasplaat");
					}
					else
					{
						logger.LogDebug("Scannen met de sheetfeeder");
					}

					if(scanSource == null)
					{
						return pageCount;
					}

					using(scanSource)
					{
						try
						{
							if(config.Color)
							{
								scanSource.SetProperty(int.Parse(ScanProperties.ScanColorMode), ScanColorMode.Color);
							}
							else
							{
								scanSource.SetProperty(int.Parse(ScanProperties.ScanColorMode), ScanColorMode.Grayscale);
							}
						}
						catch(Exception exc)
						{
							logger.LogError($"Kan de kleur/grijswaarden instelling niet wijzigen: {exc}", exc);
						}

						// Batch and duplex settings apply only to the feeder; each failure is
						// logged and the scan proceeds without that setting.
						if(useFeeder)
						{
							try
							{
								scanSource.SetProperty(3096, 0);
							}
							catch(Exception exc)
							{
								logger.LogError($"Batch-scannen is niet mogelijk: {exc}", exc);
							}

							try
							{
								// Duplex needs both the config flag and device support; otherwise
								// the property is left untouched and SIMPLEX is logged.
								if(config.Duplex && device.SupportsDuplex())
								{
									scanSource.SetProperty(3088, 4);
									logger.LogDebug($"DUPLEX");
								}
								else
								{
									logger.LogDebug($"SIMPLEX");
								}
							}
							catch(Exception exc)
							{
								logger.LogError($"Kan de scanner niet instellen op duplex scannen: {exc}", exc);
							}
						}

						try
						{
							// Both axes get the same resolution; a failure on the horizontal one
							// skips the vertical one, is logged, and the scan continues.
							scanSource.SetProperty(int.Parse(ScanProperties.HorizontalScanResolutionDpi), config.Resolution);
							scanSource.SetProperty(int.Parse(ScanProperties.VerticalScanResolutionDpi), config.Resolution);
							logger.LogDebug($"IPS_XRES: {config.Resolution}, IPS_YRES: {config.Resolution}");
						}
						catch(Exception exc)
						{
							logger.LogError($"Kan de resolutie niet instellen op {config.Resolution}: {exc}", exc);
						}

						using(var deviceTransfer = scanSource.StartTransfer())
						{
							// Runs once per scanned page: decodes the page stream, re-encodes it
							// as PNG and sends it, logging send failures; pageCount is incremented
							// for every page either way.
							deviceTransfer.PageScanned += (sender, pageArgs) =>
							{
								using(pageArgs.Stream)
								{
									using var image = new Bitmap(pageArgs.Stream);
									using var imageAsBytes = new MemoryStream();
									image.Save(imageAsBytes, ImageFormat.Png);
									var bytes = imageAsBytes.ToArray();

									try
									{
										SendScan(args, bytes);
									}
									catch(System.Exception exc)
									{
										logger.LogError($"Fout bij het versturen van de scan: {exc}");
									}

									pageCount++;
								}
							};
							deviceTransfer.Download();
						}
					}

					logger.LogDebug($"{pageCount} pagina's gescand");

					return pageCount;
				}
			}
		}

		public static void SendScan(ProtocolArgument args, byte[] scandata)
		{
			// The image bytes travel base64-encoded in the JSON body together with the user name.
			var data = new ScanResult()
			{
				Username = args.User,
				Data = Convert.ToBase64String(scandata)
			};

			using HttpClient client = Client.Get(args.DataUrl);

			using(var request = new HttpRequestMessage(HttpMethod.Post, args.DataUrl))
			{
				using(var stringContent = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"))
				{
					request.Content = stringContent;

					// Throws on a non-success status; Scan and ScanDummy catch and log that per
					// page.
					using(var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result)
					{
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}
	}
}
