using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Reads the entry field a criterion of a saved search looks at.
	/// </summary>
	public interface ISearchHandler
	{
		/// <summary>Gets the field this handler reads.</summary>
		SearchItemType SearchItemType { get; }

		/// <summary>Gets the field's name as shown to the user.</summary>
		string DisplayName { get; }

		/// <summary>Gets the field's value in an entry; null when it has none.</summary>
		string GetValue(Connection connection);
	}
}
