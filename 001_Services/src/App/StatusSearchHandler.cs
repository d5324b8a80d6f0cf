using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the status of an entry in a saved search.
	/// </summary>
	public sealed class StatusSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.Status; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Status"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.Status;
		}
	}
}
