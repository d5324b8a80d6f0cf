using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the user name of an entry in a saved search.
	/// </summary>
	public sealed class UserNameSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.UserName; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "User name"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.UserName;
		}
	}
}
