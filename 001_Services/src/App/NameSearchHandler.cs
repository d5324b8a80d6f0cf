using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the name of an entry in a saved search.
	/// </summary>
	public sealed class NameSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.Name; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Name"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.Name;
		}
	}
}
