/*
 * Posts a ping to the caller's data URL with the user name and a message built from the version
 * and template, and throws when the server answers with a non-success status.
 */
using Newtonsoft.Json;
using OpenACInterface.Koppelingen.Types;
using OpenACInterface.Koppelingen.Types.Protocol;
using OpenACProtocolHandler.Api;
using System.Net.Http;
using System.Text;

namespace OpenACProtocolHandler.Modules
{
	public class Pinger
	{
		public static void Ping(ProtocolArgument args, string version)
		{
			// With version "1.2" and template "a.lbx", the message reads "v1.2 | a.lbx".
			var data = new PingMessage()
			{
				Username = args.User,
				Message = "v" + version + " | " + args.Sjabloon
			};

			HttpClient client = Client.Get(args.DataUrl);

			using(var request = new HttpRequestMessage(HttpMethod.Post, args.DataUrl))
			{
				using(var stringContent = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json"))
				{
					request.Content = stringContent;

					using(var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result)
					{
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}
	}
}
