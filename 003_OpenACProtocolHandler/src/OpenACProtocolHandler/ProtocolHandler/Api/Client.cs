/*
 * Creates HTTP clients for the server calls. Each Get call builds a fresh handler and client, adds
 * certificate checking for https URLs, and by default attaches a bearer JWT from GenerateToken.
 */
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using OpenACInterface.Koppelingen.Types.Protocol;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace OpenACProtocolHandler.Api
{
	public class Client
	{
		private static bool Validate(HttpRequestMessage rq,
			X509Certificate2 cert,
			X509Chain chain,
			System.Net.Security.SslPolicyErrors errors)
		{
			// Accepts the server certificate only when there are no SSL policy errors.
			return errors == System.Net.Security.SslPolicyErrors.None;
		}

		public static string GenerateToken(ILogger logger)
		{
			var subject ="OpenACProtocolHandler";

			var tokenHandler = new JwtSecurityTokenHandler();
			// The token names this program as subject and issuer and targets audience OpenAC. It
			// expires one day after creation and is HMAC-SHA256 signed with the ASCII bytes of
			// ProtocolArgument.Token().
			var tokenDescriptor = new SecurityTokenDescriptor
			{
				Subject = new ClaimsIdentity(new[] {
					new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier", subject)
				}),
				Expires = DateTime.UtcNow.AddDays(1),
				Issuer = subject,
				Audience = "OpenAC",
				SigningCredentials = new SigningCredentials(new SymmetricSecurityKey(Encoding.ASCII.GetBytes(ProtocolArgument.Token())), SecurityAlgorithms.HmacSha256Signature)
			};

			var token = tokenHandler.CreateToken(tokenDescriptor);

			return tokenHandler.WriteToken(token);
		}

		public static HttpClient Get(string url, bool authenticationHeader = true, ILogger logger = null)
		{
			var handler = new HttpClientHandler();

			// The scheme check is case-sensitive: only a URL that starts with exactly "https:"
			// gets the callback.
			if(url.Split(':')[0].Equals("https"))
			{
				handler.ServerCertificateCustomValidationCallback = Validate;
			}

			HttpClient client = new HttpClient(handler);

			if(authenticationHeader)
			{
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", GenerateToken(logger));
			}

			return client;
		}
	}
}
