using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the sub type of an entry in a saved search.
	/// </summary>
	public sealed class ConnectionSubTypeSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.ConnectionSubType; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Sub type"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.ConnectionSubType;
		}
	}
}
