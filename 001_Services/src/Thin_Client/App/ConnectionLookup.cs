/*
 * Routes account searches to KeywordExtractor and resolves a connection's linked credential
 * connection from its stored ID.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public sealed class ConnectionLookup : IConnectionLookup, IConnectionType
	{
		#region Methods / Public
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(953679);
			}
		}
		public AccountRecord[] FindAccounts(string value)
		{
			return KeywordExtractor.ExtractKeywords(value);
		}
		public ItemList<AccountRecord> FindAccounts(string value, Connection[] connections)
		{
			return KeywordExtractor.ExtractKeywordCollection(value, connections);
		}
		/// <summary>
		/// Returns null when connection is null or CredentialConnectionID does not parse as a GUID,
		/// for example an empty string. Otherwise it looks the connection up with a null second
		/// argument.
		/// </summary>
		public static Connection GetCheckOutTarget(Connection connection)
		{
			System.Guid id;
			if (connection == null || !System.Guid.TryParse(connection.CredentialConnectionID, out id)) return null;
			return ConnectionService2.FindConnection(id, null);
		}
		#endregion
	}
}
