using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The user's saved searches: save, update, export, import and run them.
	/// </summary>
	public interface ISearchProvider
	{
		/// <summary>Saves a search under a name.</summary>
		void Query(SearchItemParameters parameters, string name, string description);

		/// <summary>Replaces a saved search.</summary>
		SearchItemParameters MergeSearch(SearchItemParameters parameters, SearchItemParameters original, string name, string description);

		/// <summary>Writes searches to a file.</summary>
		void ExecuteSearches(string fileName, SearchItemParameters[] parameters);

		/// <summary>Finds the handler of a field.</summary>
		ISearchHandler GetSearchProvider(SearchItemType itemType);

		/// <summary>Reads the searches of a file.</summary>
		void Cancel(string fileName);

		/// <summary>Gets whether a search of this name is saved.</summary>
		bool IsSearchActive(string name);

		/// <summary>Finds the entries a search matches.</summary>
		Connection[] FindConnections(SearchItemParameters searchParameters);
	}
}
