/*
 * Posts the outcome of a print run as JSON to a given URL over a bearer-token client, blocking
 * until the response headers arrive and throwing on a non-success status.
 */
using Newtonsoft.Json;
using OpenACInterface.Koppelingen.Types;
using OpenACProtocolHandler.Api;
using System.Net.Http;
using System.Text;

namespace OpenACProtocolHandler.Modules
{
	public class Responder
	{
		/// <summary>
		/// Verstuurt het resultaat van het printproces naar Core
		/// </summary>
		/// <param name="uri">URL</param>
		/// <param name="result">Result</param>
		public static void SendResult(string uri, Result result)
		{
			using HttpClient client = Client.Get(uri);

			using(var request = new HttpRequestMessage(HttpMethod.Post, uri))
			{
				using(var stringContent = new StringContent(JsonConvert.SerializeObject(result), Encoding.UTF8, "application/json"))
				{
					request.Content = stringContent;

					// ResponseHeadersRead returns once the headers arrive; the body is never read,
					// and only the status is checked.
					using(var response = client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead).Result)
					{
						response.EnsureSuccessStatusCode();
					}
				}
			}
		}
	}
}
