/*
 * Bridges ISearchProvider to the static SavedSearches store, which handles saved search
 * definitions, their file storage, handler lookup by SearchItemType, and matching of connections
 * against parameters. The adapter holds no state, and each member makes one call and returns its
 * result. Call order and persistence rules are therefore those of SavedSearches.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

using Daldevel;

namespace App
{
    sealed public class SearchAdapter : ISearchProvider, IConnectionType
    {
        public SearchAdapter() { }

        public string DisplayName {
            get { return StringTable.DecodeString(952792); }
        }

        public void Query(SearchItemParameters parameters, string name, string description)
        {
            SavedSearches.SaveSearch(parameters, name, description);
        }

        public SearchItemParameters MergeSearch(SearchItemParameters parameters, SearchItemParameters original, string name, string description)
        {
            // Both the new and the original parameters are passed on, along with name and
            // description, and the SearchItemParameters returned by UpdateSearch is handed back as
            // is.
            return SavedSearches.UpdateSearch(parameters, original, name, description);
        }

        public void ExecuteSearches(string fileName, SearchItemParameters[] parameters)
        {
            SavedSearches.SaveSearchesToFile(fileName, parameters);
        }

        public ISearchHandler GetSearchProvider(SearchItemType itemType)
        {
            return SavedSearches.FindHandler(itemType);
        }

        public void Cancel(string fileName)
        {
            SavedSearches.LoadSearches(fileName);
        }

        public bool IsSearchActive(string name)
        {
            return SavedSearches.SearchNameExists(name);
        }

        public Connection[] FindConnections(Daldevel.RemoteDesktopManager.Business.SearchItemParameters searchParameters)
        {
            return SavedSearches.GetMatchingConnections(searchParameters);
        }
    }
}
