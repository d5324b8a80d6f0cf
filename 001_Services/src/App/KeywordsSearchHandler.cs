using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the tags of an entry in a saved search.
	/// </summary>
	public sealed class KeywordsSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.Keywords; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Tags"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.MetaInformation == null ? null : connection.MetaInformation.Keywords;
		}
	}
}
