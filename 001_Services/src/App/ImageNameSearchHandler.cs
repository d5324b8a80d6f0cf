using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the icon of an entry in a saved search.
	/// </summary>
	public sealed class ImageNameSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.ImageName; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Icon"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.ImageName;
		}
	}
}
