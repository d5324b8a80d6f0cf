/*
 * Fetches one item's login and password from a remote password store and returns them as a
 * single-row, two-column array.
 */
using TeamPassManagement;
using System.Threading.Tasks;

namespace App
{
	public sealed class TeamPassProvider : ITeamPassSource, IConnectionType
	{

		#region Methods / Public
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953623);
			}
		}
		public string[,] GetLoginCredentials(string uri, string apiKey, string itemId)
		{
			TeamPassHelper.Uri = uri;
			TeamPassHelper.ApiKey = apiKey;

			var items = Task.Run(() => TeamPassHelper.GetItemInformation(itemId)).Result;

			// Row 0 holds the first returned item, with its login in column 0 and its password in
			// column 1.
			var credentials = new string[1, 2];

			credentials[0, 0] = items[0].Login;

			credentials[0, 1] = items[0].Password;

			return credentials;
		}
		#endregion
	}
}
