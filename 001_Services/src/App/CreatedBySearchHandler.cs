using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the created by of an entry in a saved search.
	/// </summary>
	public sealed class CreatedBySearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.CreatedBy; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Created by"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.CreatedBy;
		}
	}
}
