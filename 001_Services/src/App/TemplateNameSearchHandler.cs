using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Matches the template of an entry in a saved search.
	/// </summary>
	public sealed class TemplateNameSearchHandler : ISearchHandler
	{
		/// <inheritdoc/>
		public SearchItemType SearchItemType
		{
			get { return SearchItemType.TemplateName; }
		}

		/// <inheritdoc/>
		public string DisplayName
		{
			get { return "Template"; }
		}

		/// <inheritdoc/>
		public string GetValue(Connection connection)
		{
			return connection == null ? null : connection.TemplateName;
		}
	}
}
