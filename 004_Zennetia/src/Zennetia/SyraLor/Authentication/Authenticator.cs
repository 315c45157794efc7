using System;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Zennetia.SyraLor.GeoStream;
using Zennetia.SyraLor.Internal;

namespace Zennetia.SyraLor.Authentication
{
	/// <summary>
	/// The GeoStream login handshake: the server hands out a login token (an id and a random
	/// guid); the client answers with credentials made from the user name, the password and that
	/// guid, so the password never travels; the server, knowing the password, makes the same
	/// credentials and, if they match, gives an authentication token.
	/// </summary>
	public class Authenticator
	{
		/// <summary>The credentials for a login: an MD5 hash of the user name, password and login token.</summary>
		internal static Guid GenerateLoginCredentials(string username, string password, Guid loginToken)
		{
			using (var md5 = MD5.Create())
			{
				byte[] text = Encoding.UTF8.GetBytes(string.Format("{0}\n{1}\n{2:N}", username, password, loginToken));
				return new Guid(md5.ComputeHash(text));
			}
		}

		/// <summary>
		/// Logs in to the GeoStream server at serverUrl and returns its authentication token for
		/// the address range (mask, maskBits) and the expiry interval.
		/// </summary>
		internal static Guid GetAuthToken(string serverUrl, string username, string password, IPAddress mask, int maskBits, TimeSpan expiryInterval)
		{
			var formatter = new InternalJSONFormatter();
			string url = serverUrl.TrimEnd('/') + "/JSON.json";
			var token = (System.Collections.Generic.Dictionary<string, object>)Call(formatter, url, "GetLoginToken",
				new object[] { username, mask.ToString(), maskBits, (long)expiryInterval.TotalSeconds });
			var loginId = Convert.ToInt32(token["LoginID"]);
			var randomness = new Guid((string)token["Randomness"]);
			object result = Call(formatter, url, "Login", new object[] { loginId, GenerateLoginCredentials(username, password, randomness).ToString() });
			return new Guid((string)result);
		}

		private static object Call(InternalJSONFormatter formatter, string url, string method, object[] parameters)
		{
			var request = new JSONRequest(method, parameters, 1);
			byte[] body = Encoding.UTF8.GetBytes(formatter.Serialize(request, InternalJSONFormatter.JSONFormat.Full));
			var web = (HttpWebRequest)WebRequest.Create(url);
			web.Method = "POST";
			web.ContentType = "application/json";
			return IWebDownloader.PostJSONRequest(web, body, formatter);
		}
	}
}
