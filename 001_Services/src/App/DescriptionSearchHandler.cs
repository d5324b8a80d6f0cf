using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the description of an entry in a saved search.
	/// </summary>
	public sealed class DescriptionSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.Description; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Description"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.Description;
		}
	}
}
