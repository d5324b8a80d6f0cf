using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
    public sealed class ContextFacade : IContextProvider, IConnectionType
    {
		public ItemList<CountryEntry> ContextHolder
        {
            get { return CountryRegistry.AllCountries; }
        }

        public string DisplayName
        {
            get { return StringTable.DecodeString(950456); }
        }
	
        #region Utils
        
        public string ResolveContext(string name)
        {
            return CountryRegistry.FindCodeByName(name);
        }

		public string ResolveName(string code)
        {
            return CountryRegistry.FindNameByCode(code);
        }
        
        #endregion

    }
}
