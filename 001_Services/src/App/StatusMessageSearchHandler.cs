using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the status message of an entry in a saved search.
	/// </summary>
	public sealed class StatusMessageSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.StatusMessage; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Status message"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.StatusMessage;
		}
	}
}
