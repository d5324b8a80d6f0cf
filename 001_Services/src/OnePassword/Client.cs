using System;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;

namespace OnePassword
{
	/// <summary>
	/// The 1Password web API: the vaults of an account and their items, read with the account's keys.
	/// </summary>
	public static class Client
	{
		/// <summary>The 1Password web regions.</summary>
		public enum Region
		{
			/// <summary>United States (my.1password.com).</summary>
			USA,

			/// <summary>Canada (my.1password.ca).</summary>
			CAN,

			/// <summary>Europe (my.1password.eu).</summary>
			EUR
		}

		/// <summary>Opens every vault of the account on the server of a region.</summary>
		public static Vault[] OpenAllVaults(string appId, string secretKey, string vaultApiKey, string uuid, Region region)
		{
			string domain = region == Region.CAN ? "my.1password.ca" : region == Region.EUR ? "my.1password.eu" : "my.1password.com";
			return OpenAllVaults(appId, secretKey, vaultApiKey, uuid, domain);
		}

		/// <summary>
		/// Opens every vault of the account on a server (a host name, reached over HTTPS, or a full address).
		/// </summary>
		/// <exception cref="WebException">The server refused the keys or could not be reached.</exception>
		public static Vault[] OpenAllVaults(string appId, string secretKey, string vaultApiKey, string uuid, string endpoint)
		{
			string baseUrl = endpoint.Contains("://") ? endpoint.TrimEnd('/') : "https://" + endpoint;
			using (var client = new WebClient())
			{
				client.Headers[HttpRequestHeader.Authorization] = "Bearer " + vaultApiKey;
				client.Headers["X-AgileBits-Client"] = appId;
				client.Headers["X-AgileBits-Device"] = uuid;
				client.Headers["X-AgileBits-Secret-Key"] = secretKey;
				JArray vaults = JArray.Parse(client.DownloadString(baseUrl + "/api/v1/vaults"));
				return vaults.Select(v => new Vault
				{
					Id = (string)v["uuid"],
					Name = (string)v["name"],
					Items = v["items"].Select(i => new KeychainItem
					{
						Uuid = (string)i["uuid"],
						Title = (string)i["title"],
						Url = (string)i["url"],
						UserName = (string)i["username"],
						Password = (string)i["password"]
					}).ToArray()
				}).ToArray();
			}
		}
	}
}
