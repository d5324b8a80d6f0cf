using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the entry type of an entry in a saved search.
	/// </summary>
	public sealed class ConnectionTypeSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.ConnectionType; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Entry type"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.ConnectionType.ToString();
		}
	}
}
