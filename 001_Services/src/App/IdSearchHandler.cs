using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the id of an entry in a saved search.
	/// </summary>
	public sealed class IdSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.ID; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Id"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.ID.ToString();
		}
	}
}
