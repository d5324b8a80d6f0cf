using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the folder of an entry in a saved search.
	/// </summary>
	public sealed class GroupSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.Group; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Folder"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.Group;
		}
	}
}
