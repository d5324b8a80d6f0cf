/*
 * Wraps the static DataSourceManager as an IDataSourceAdapter, forwarding properties, the
 * DataSourceChanged event and most methods, so callers work with an instance while all state stays
 * in the manager. The one method with its own logic is ResolveConnection, which builds a second
 * data source description from the current one according to its PrivateVaultConnectionType.
 * Because every member reads or writes shared static state, changes made through one adapter
 * instance are visible through every other.
 */
using System;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace App
{
    sealed public class DataSourceAdapter : IDataSourceAdapter, IConnectionType
    {
        public DataSourceAdapter() { }

        public DataSourceProfile Owner
        {
            get { return DataSourceManager.CurrentProfile; }
        }

        public event EventHandler DataSourceChanged
        {
            // Handlers are attached to the static event itself, so DataSourceManager keeps them
            // referenced until they are removed through the remove accessor, regardless of this
            // adapter's lifetime.
            add { DataSourceManager.DataSourceChanged += value; }
            remove { DataSourceManager.DataSourceChanged -= value; }
        }

        public string Location
        {
            get { return DataSourceManager.CurrentDataSourceKey; }
        }

        public DataSourceBase Connection
        {
            get { return DataSourceManager.CurrentDataSource; }
        }

        public DataSourceBase[] Connections
        {
            get { return DataSourceManager.DataSources; }
        }

        public string Alias
        {
            get { return DataSourceManager.CurrentDataSourceId; }
        }

        public DataSourceSettings Settings
        {
            get { return DataSourceManager.CurrentSettings; }
        }

        public bool IsChangeNotificationDisabled
        {
            get { return DataSourceManager.DisableDataSourceChanged; }
            // Writes the manager's shared flag, so turning notifications off here suppresses them
            // for every subscriber, not only those registered through this adapter.
            set { DataSourceManager.DisableDataSourceChanged = value; }
        }

        public bool CanEdit
        {
            get { return DataSourceManager.IsCurrentAdvancedDataSource; }
        }

        public bool IsDefault
        {
            get { return DataSourceManager.IsCurrentReadOnly; }
        }

        public bool IsLoaded
        {
            get { return DataSourceManager.IsAvailable; }
        }

        public bool IsSynchronized
        {
            get { return DataSourceManager.ShouldLoadCredentialsInSessions; }
        }

        public string DisplayName
        {
            get { return StringTable.DecodeString(952648); }
        }

        public DataSourceUserSettings UserSettings
        {
            get { return DataSourceManager.CurrentUserSettings; }
        }

        public bool CanHandle(DataSourceBase dataSource)
        {
            return DataSourceManager.IsPasswordRequiredFor(dataSource);
        }

        public DataSourceBase ResolveConnection()
        {
            // Requires a current data source; if CurrentDataSource is null, reading
            // PrivateVaultConnectionType throws NullReferenceException.
            var dataSource = DataSourceManager.CurrentDataSource;

            switch (dataSource.PrivateVaultConnectionType)
            {
                case PrivateVaultConnectionType.Local:
                    {
                        // A local private vault yields no separate data source, so callers must
                        // handle a null result.
                        return null;
                    }
                case PrivateVaultConnectionType.Remote:
                    {
                        // For a remote vault, a new data source is built that reuses the current
                        // ID and copies its prompt and connection-mode settings, with
                        // PrivateVaultMode switched on.
                        var entry = new DefaultOnlineDriveConnectionDataSource();

                        entry.ID = dataSource.ID;
                        entry.PrivateVaultMode = true;
                        entry.PromptForMasterKeyPassword = dataSource.PrivateVaultPromptForMasterKeyPassword;
                        entry.ConnectionMode = dataSource.PrivateVaultConnectionMode;

                        var gatewayDs = dataSource as RDMOConnectionDataSource;

                        if (gatewayDs != null)
                        {
                            entry.FileName = dataSource.PrivateVaultFileName;

                            // A null or empty PrivateVaultFileName falls back to the gateway data
                            // source's own FileName; the non-gateway branch has no such fallback.
                            if (string.IsNullOrEmpty(entry.FileName))
                            {
                                entry.FileName = gatewayDs.FileName;
                            }

                            // Default online credentials are turned off, and the gateway data
                            // source's user name and password are copied instead.
                            entry.UseDefaultDaldevelOnlineCredentials = false;

                            entry.UserName = gatewayDs.UserName;
                            entry.Password = gatewayDs.Password;
                        }
                        else
                        {
                            entry.FileName = dataSource.PrivateVaultFileName;

                            // Without a gateway data source, credentials come from the current
                            // global options.
                            entry.UserName = OptionManager.CurrentOption.RDMOUserName;
                            entry.Password = OptionManager.CurrentOption.RDMOPassword;
                        }

                        return entry;
                    }
                default:
                {
                    // Any other connection type, including values not listed above, gets a cached
                    // XML data source keyed by PersonalDataSourceID rather than by the current ID.
                    return new CachedXmlConnectionDataSource() { ID = dataSource.PersonalDataSourceID };
                }
            }
        }

        public DataSourceBase FindConnectionById(Guid id)
        {
            return DataSourceManager.FindDataSourceById(id);
        }

        public DataSourceBase FindConnectionByName(string key)
        {
            return DataSourceManager.FindDataSourceByKey(key);
        }

        public bool Contains(DataSourceBase dataSource)
        {
            return DataSourceManager.CheckOnlineSupport(dataSource);
        }

        public void Load()
        {
            DataSourceManager.SaveCustomUserSettings();
        }

        public void Save()
        {
            DataSourceManager.LoadCurrentDataSource();
        }

        public void Clear()
        {
            DataSourceManager.TickRefreshCounter();
        }
    }
}
