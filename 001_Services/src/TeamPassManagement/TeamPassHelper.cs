using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace TeamPassManagement
{
	/// <summary>
	/// Reads items from the API of a TeamPass server (<c>api/index.php/read/items/{id}?apikey=...</c>).
	/// </summary>
	public static class TeamPassHelper
	{
		private static readonly HttpClient client = new HttpClient();

		/// <summary>Gets or sets the address of the TeamPass server.</summary>
		public static string Uri { get; set; }

		/// <summary>Gets or sets the API key the server gave.</summary>
		public static string ApiKey { get; set; }

		/// <summary>
		/// Reads an item: its login and password (an empty list when the server holds no such item).
		/// </summary>
		/// <exception cref="InvalidOperationException">The server refused the API key.</exception>
		/// <exception cref="HttpRequestException">The server could not be reached.</exception>
		public static async Task<List<TeamPassItem>> GetItemInformation(string itemId)
		{
			string url = Uri.TrimEnd('/') + "/api/index.php/read/items/" + System.Uri.EscapeDataString(itemId ?? string.Empty) + "?apikey=" + System.Uri.EscapeDataString(ApiKey ?? string.Empty);
			string text = await client.GetStringAsync(url).ConfigureAwait(false);
			JToken answer = JToken.Parse(text);
			if (answer is JObject && answer["err"] != null)
			{
				throw new InvalidOperationException((string)answer["err"]);
			}
			return answer.Select(i => new TeamPassItem
			{
				Id = (string)i["id"],
				Label = (string)i["label"],
				Login = (string)i["login"],
				Password = (string)i["pw"]
			}).ToList();
		}
	}
}
