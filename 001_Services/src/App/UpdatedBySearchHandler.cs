using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the updated by of an entry in a saved search.
	/// </summary>
	public sealed class UpdatedBySearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.UpdatedBy; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Updated by"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.UpdatedBy;
		}
	}
}
