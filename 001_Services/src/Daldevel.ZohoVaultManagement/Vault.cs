using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Daldevel.ZohoVaultManagement
{
	/// <summary>
	/// A Zoho Vault opened through its JSON API with an auth token: the secrets the token's user can read.
	/// </summary>
	public class Vault
	{
		private Vault(Account[] accounts)
		{
			Accounts = accounts;
		}

		/// <summary>Gets the secrets of the vault.</summary>
		public Account[] Accounts { get; private set; }

		/// <summary>
		/// Logs on with an auth token, checks that it belongs to the user named and reads the user's secrets.
		/// </summary>
		/// <param name="token">The auth token.</param>
		/// <param name="userName">The user the token belongs to (the Zoho login).</param>
		/// <param name="vaultApiUrl">The address of the vault's server.</param>
		/// <exception cref="InvalidOperationException">The server refused the token or the user.</exception>
		/// <exception cref="WebException">The server could not be reached.</exception>
		public static Vault Open(string token, string userName, string vaultApiUrl)
		{
			JToken login = Call(vaultApiUrl, "login", "GET_LOGIN", token);
			if (!string.Equals((string)login["LOGIN"], userName, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidOperationException("The auth token does not belong to " + userName + ".");
			}
			Account[] accounts = Call(vaultApiUrl, "secrets", "GET_SECRETS", token).Select(s =>
			{
				JObject data = JObject.Parse((string)s["SECRETDATA"] ?? "{}");
				return new Account
				{
					Id = (string)s["SECRETID"],
					Name = (string)s["SECRETNAME"],
					UserName = (string)data["username"],
					Password = (string)data["password"]
				};
			}).ToArray();
			return new Vault(accounts);
		}

		private static JToken Call(string vaultApiUrl, string resource, string operation, string token)
		{
			string url = vaultApiUrl.TrimEnd('/') + "/api/json/" + resource + "?OPERATION_NAME=" + operation + "&authtoken=" + Uri.EscapeDataString(token ?? string.Empty);
			var request = (HttpWebRequest)WebRequest.Create(url);
			string text;
			using (var response = (HttpWebResponse)request.GetResponse())
			using (var reader = new StreamReader(response.GetResponseStream()))
			{
				text = reader.ReadToEnd();
			}
			JToken result = JObject.Parse(text)["operation"];
			if (result == null || !string.Equals((string)result["result"]["status"], "success", StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidOperationException(result == null ? text : (string)result["result"]["message"]);
			}
			return result["details"];
		}
	}
}
