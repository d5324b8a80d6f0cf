using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the domain of an entry in a saved search.
	/// </summary>
	public sealed class DomainSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.Domain; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Domain"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.Domain;
		}
	}
}
