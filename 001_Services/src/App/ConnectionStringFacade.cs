using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;

namespace App
{
	public sealed class ConnectionStringFacade : IConnectionStrings, IConnectionType
    {
        public string[] ProviderNames
        {
            get { return ConnectionStringHelper.DataProviderNames ; }
        }

        public string[] SourceNames
        {
            get { return ConnectionStringHelper.DataSourceNames ; }
        }

        public string[] ProviderKeys
        {
            get { return ConnectionStringHelper.DatabaseKeys ; }
        }

        public string[] SourceKeys
        {
            get { return ConnectionStringHelper.ServerKeys ; }
        }

        public string DisplayName
        {
            get { return StringTable.DecodeString(950347); }
        }

        #region Utils

        public string GetProviderName(ConnectionStringDataProviderType providerType)
        {
            return ConnectionStringHelper.GetProviderDisplayName(providerType);
        }

        public ConnectionStringDataProviderType ParseProviderType(string name)
        {
            return ConnectionStringHelper.ParseDataProviderType(name);
        }

        public string[] GetSourceNames(ConnectionStringDataSourceType sourceType)
        {
            return ConnectionStringHelper.GetProviderNamesForSource(sourceType);
        }

        public string GetSourceName(ConnectionStringDataSourceType sourceType)
        {
            return ConnectionStringHelper.GetDataSourceDisplayName(sourceType);
        }

        public ConnectionStringDataSourceType ParseSourceType(string name)
        {
            return ConnectionStringHelper.ParseDataSourceType(name);
        }

        public string BuildConnectionString(string connectionString, string[] keys, string value, ConnectionStringDataProviderType providerType)
        {
            return ConnectionStringHelper.ResolveConnectionString(connectionString, keys, value, providerType);
        }

        #endregion


    }
}
