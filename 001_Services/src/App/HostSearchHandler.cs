using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the host of an entry in a saved search.
	/// </summary>
	public sealed class HostSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.Host; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Host"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.Host;
		}
	}
}
