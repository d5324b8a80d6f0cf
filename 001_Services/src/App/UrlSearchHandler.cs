using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the url of an entry in a saved search.
	/// </summary>
	public sealed class UrlSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.Url; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "URL"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.Url;
		}
	}
}
