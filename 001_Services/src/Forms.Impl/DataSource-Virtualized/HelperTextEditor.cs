/*
 * Holds two in-memory lists of per-connection setting overrides: a local list saved into the
 * option extension, and a session list saved to the current data source and passed to AppRuntime.
 * Each list is exposed as a string property whose getter serializes, compresses and Base64-encodes
 * it, and whose setter clears the list and rebuilds it from such a string, also accepting
 * uncompressed XML. SetOverride and ClearOverride replace or remove a connection's entry, then
 * save the affected list. FindOverride chooses an entry by mode and settings, and ApplyOverride,
 * UpdateOverride and the query methods build on it. The static constructor subscribes to
 * AppRuntime.SessionChanged so session overrides are pushed to AppRuntime when a session changes.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Common;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.Utils;

namespace App
{
    public static class ConnectionOverrideManager
    {
        /// <summary>
        /// Entries are matched to connections by ConnectionID; SetOverride keeps at most one entry
        /// per connection by removing before adding.
        /// </summary>
        private static readonly List<BaseConnectionOverride> m_lLocalOverrides;
        private static readonly List<BaseConnectionOverride> m_lSessionOverrides;

        /// <summary>
        /// Runs before the first use of any member; the SessionChanged subscription is never
        /// removed, so it lasts as long as the process.
        /// </summary>
        static ConnectionOverrideManager()
        {
            m_lLocalOverrides = new List<BaseConnectionOverride>();
            m_lSessionOverrides = new List<BaseConnectionOverride>();
            AppRuntime.SessionChanged += OnSessionChanged;
        }

        /// <summary>
        /// Depends only on the paid-edition license flag, not on data source security.
        /// </summary>
        public static bool OverridesEnabled
        {
            get
            {
                return LicenseManager.IsPaidEdition;
            }
        }

        public static string LocalOverrides
        {
            get
            {
                // An empty list serializes to String.Empty here, whereas SessionOverrides returns
                // null in the same case.
                if (m_lLocalOverrides.Count == 0)
                    return String.Empty;
                return CompressionUtils.CompressStringBase64(ObjectSerializer.SerializeObject(new ConnectionOverrideSaver(m_lLocalOverrides)), CompressionUtilsMode.Best);
            }
            set
            {
                // Clearing first means a null or empty value leaves the local list empty.
                m_lLocalOverrides.Clear();

                if (string.IsNullOrEmpty(value))
                    return;

                string connectionString = value;

                // Text that is not XML is treated as compressed Base64; a decompression failure is
                // swallowed and the original text goes on to the deserializer.
                try
                {
                    if (!SerializationUtils.IsXml(connectionString))
                        connectionString = CompressionUtils.DecompressBase64AsString(connectionString, CompressionUtilsMode.Best);
                }
                catch
                {
                }

                ConnectionOverrideSaver constructionInfo;
                // A deserialization failure is passed to Logger.IsRetryable and replaced by a
                // default-constructed saver, so a corrupt value does not throw out of the setter.
                try
                {
                    constructionInfo = ObjectSerializer.DeserializeFromString<ConnectionOverrideSaver>(connectionString, true);
                }
                catch (Exception ex)
                {
                    Logger.IsRetryable(ex);
                    constructionInfo = new ConnectionOverrideSaver();
                }

                constructionInfo.GetOverrides(m_lLocalOverrides);
            }
        }

        /// <summary>
        /// False with no data source or with security disabled. With security enabled, the result
        /// is true unless the runtime is restricted; in that case AllowOverridesWhenRestricted
        /// decides.
        /// </summary>
        public static bool CanUseOverrides
        {
            get
            {
                if (ConnectionService2.CurrentDataSource == null)
                    return false;
                if (ConnectionService2.CurrentDataSource.Security.IsSecurityEnabled)
                {
                    if (AppRuntime.IsRestricted)
                        return AppRuntime.AllowOverridesWhenRestricted;

                    return true;
                }
                return false;
            }
        }

        public static string SessionOverrides
        {
            get
            {
                // Returns null rather than an empty string, and SaveSessionOverrides passes that
                // null on to the data source and AppRuntime.
                if (m_lSessionOverrides.Count == 0)
                    return null;
                return CompressionUtils.CompressStringBase64(ObjectSerializer.SerializeObject(new ConnectionOverrideSaver(m_lSessionOverrides)), CompressionUtilsMode.Best);
            }
            set
            {
                // The list is cleared and the raw value handed to the connection cache before any
                // parsing, so the cache sees the value even if it later fails to deserialize.
                m_lSessionOverrides.Clear();
                Diagnostics2.ConnectionCache.UpdateConnectionOverrides(value);

                // Only a non-empty value is stored on the data source security. A null or empty
                // value clears the list but leaves that stored value untouched.
                if (!String.IsNullOrEmpty(value))
                    DataSourceManager.CurrentDataSource.Security.SetEncryptedConnectionOverrides(value);

                if (string.IsNullOrEmpty(value))
                    return;

                try
                {
                    if (!ObjectSerializer.IsXml(value))
                        value = CompressionUtils.DecompressBase64AsString(value, CompressionUtilsMode.Best);
                }
                catch
                {
                }

                ConnectionOverrideSaver constructionInfo;
                try
                {
                    constructionInfo = ObjectSerializer.DeserializeFromString<ConnectionOverrideSaver>(value, true);
                }
                catch (Exception ex)
                {
                    // As in LocalOverrides, a bad value falls back to a default-constructed saver
                    // instead of throwing.
                    Logger.IsRetryable(ex);
                    constructionInfo = new ConnectionOverrideSaver();
                }

                constructionInfo.GetOverrides(m_lSessionOverrides);
            }
        }
        public static bool IsSecurityEnabled
        {
            get { return ConnectionService2.CurrentDataSource.Security.IsSecurityEnabled; }
        }

        /// <summary>
        /// Any source other than Session, including All, targets the local list. A null or empty
        /// override acts as a plain removal, because the old entry is removed first and nothing is
        /// added. The override's ConnectionID is overwritten with the connection's ID before
        /// storing.
        /// </summary>
        public static void SetOverride(Connection connection, BaseConnectionOverride connectionOverride, OverrideMode source)
        {
            if (connection == null)
                return;

            ConnectionTracker.PrepareConnectionForOverride(connection);

            if (source == OverrideMode.Session)
            {
                RemoveConnectionOverrideForConnection(connection.ID, m_lSessionOverrides);

                if (connectionOverride != null && !connectionOverride.IsEmpty)
                {
                    connectionOverride.ConnectionID = connection.ID;
                    m_lSessionOverrides.Add(connectionOverride);
                }
                SaveSessionOverrides();
            }
            else
            {
                RemoveConnectionOverrideForConnection(connection.ID, m_lLocalOverrides);
                if (connectionOverride != null && !connectionOverride.IsEmpty)
                {
                    connectionOverride.ConnectionID = connection.ID;
                    m_lLocalOverrides.Add(connectionOverride);
                }
                SaveLocalOverrides();
            }
        }

        /// <summary>
        /// Connections with DisableUserSpecificSettings never get an override applied;
        /// updateProperties is passed through to Connection.ApplyOverride unchanged.
        /// </summary>
        public static void ApplyOverride(Connection connection, OverrideMode source, bool updateProperties)
        {
            if (connection == null || connection.DisableUserSpecificSettings)
                return;

            BaseConnectionOverride connOverride = FindOverride(connection, source);

            if (connOverride == null)
                return;

            connection.ApplyOverride(connOverride, updateProperties);
        }

        /// <summary>
        /// The OverrideMode is mapped to the dialog's ConnectionOverrideMode, and All stays All.
        /// Each connection type opens its own dialog; a null result means nothing is saved and the
        /// method returns early, skipping the refresh at the end.
        /// </summary>
        public static void UpdateOverride(Connection connection, OverrideMode overrideMode)
        {
            BaseConnectionOverride connOverride = FindOverride(connection, overrideMode);

            ConnectionOverrideMode m = ConnectionOverrideMode.All;
            switch (overrideMode)
            {
                case OverrideMode.Session:
                    m = ConnectionOverrideMode.SessionOnly;
                    break;
                case OverrideMode.Local:
                    m = ConnectionOverrideMode.LocalOnly;
                    break;
            }

            switch (connection.ConnectionType)
            {
                case ConnectionType.RDPConfigured:
                    {
                        BaseConnectionOverride newOverride = Diagnostics2.Dialogs.ClearConfigurationConnection(connection, connOverride, m);
                        if (newOverride == null)
                            return;
                        SetOverride(connection, newOverride, overrideMode);
                    }
                    break;
                case ConnectionType.ExternalTool:
                    {
                        // With no existing override, a fresh one is built around a new
                        // external-tool credentials connection with OverrideCredential false. An
                        // existing override is flagged true in place before the dialog sees it.
                        BaseConnectionOverride newOverride = connOverride;
                        if (newOverride == null)
                        {
                            newOverride = new BaseConnectionOverride();
                            newOverride.CredentialsConnection = ConnectionService2.CreateConnection(ConnectionType.ExternalTool, false);
                            newOverride.OverrideCredential = false;
                        }
                        else
                        {
                            newOverride.OverrideCredential = true;
                        }
                        newOverride = Diagnostics2.Dialogs.ClearUpdateExternalTool(connection, newOverride, m);
                        if (newOverride == null)
                            return;
                        // If the dialog's result does not override credentials, its credentials
                        // are cleared so none are stored with the override.
                        if (!newOverride.OverrideCredential)
                            newOverride.ClearConnectionCredentials();
                        SetOverride(connection, newOverride, overrideMode);
                    }
                    break;
                case ConnectionType.MacroRdpTerminalServicesPlugin:
                    {
                        BaseConnectionOverride newOverride = Diagnostics2.Dialogs.ClearConfigurationMacro(connection, connOverride, m);
                        if (newOverride == null)
                            return;
                        SetOverride(connection, newOverride, overrideMode);
                    }
                    break;
                default:
                    {
                        connOverride = Diagnostics2.Dialogs.ClearUpdateGenericConnection(connection, connOverride, m);
                        if (connOverride == null)
                            return;
                        SetOverride(connection, connOverride, overrideMode);
                    }
                    break;
            }
            // Reached only after an override was saved through SetOverride.
            Diagnostics2.SessionRecorder.RefreshSource(true, true, false, true, true);
        }
         
        /// <summary>
        /// Takes the first matching entry in each list. In All mode a session entry wins only if
        /// AllowUserSpecificSettings is set; otherwise the local entry (possibly null) is returned
        /// when AllowLocalSpecificSettings is set. Example: a session entry exists but user
        /// settings are off and local settings are on, so the local entry is returned. Any other
        /// mode value yields null.
        /// </summary>
        public static BaseConnectionOverride FindOverride(Connection connection, OverrideMode overrideMode)
        {
            if (connection == null)
                return null;

            BaseConnectionOverride session = null, local = null;
            foreach (BaseConnectionOverride s in m_lSessionOverrides)
            {
                if (s.ConnectionID == connection.ID)
                {
                    session = s;
                    break;
                }
            }

            foreach (BaseConnectionOverride c in m_lLocalOverrides)
            {
                if (c.ConnectionID == connection.ID)
                {
                    local = c;
                    break;
                }
            }

            switch (overrideMode)
            {
                case OverrideMode.Session:
                    return session;
                case OverrideMode.Local:
                    return local;
                case OverrideMode.All:
                    if (session != null && ConnectionService2.Settings.AllowUserSpecificSettings)
                        return session;
                    if (ConnectionService2.Settings.AllowLocalSpecificSettings)
                        return local;
                    return null;
            }
            return null;
        }

        /// <summary>
        /// Unlike FindOverride, this ignores the AllowUserSpecificSettings and
        /// AllowLocalSpecificSettings flags and only reports which lists hold an entry.
        /// </summary>
        public static ConnectionSettingOverrideMode GetOverrideMode(Connection connection)
        {
            BaseConnectionOverride session = null, local = null;
            foreach (BaseConnectionOverride s in m_lSessionOverrides)
            {
                if (s.ConnectionID == connection.ID)
                {
                    session = s;
                    break;
                }
            }

            foreach (BaseConnectionOverride c in m_lLocalOverrides)
            {
                if (c.ConnectionID == connection.ID)
                {
                    local = c;
                    break;
                }
            }

            // Both lists give All, session only gives UserOnly, local only gives LocalOnly, and
            // neither gives None.
            return session != null && local != null ? ConnectionSettingOverrideMode.All : session != null ? ConnectionSettingOverrideMode.UserOnly : local != null ? ConnectionSettingOverrideMode.LocalOnly : ConnectionSettingOverrideMode.None;
        }

        /// <summary>
        /// The default All mode makes the answer follow the same settings flags as FindOverride.
        /// </summary>
        public static bool UsesCredentialOverride(Connection connection, OverrideMode overrideMode = OverrideMode.All)
        {
            BaseConnectionOverride connectionOverride = FindOverride(connection, overrideMode);
            if (connectionOverride == null)
                return false;
            return connectionOverride.OverrideCredential;
        }

        public static bool HasOverride(Connection connection, OverrideMode overrideMode = OverrideMode.All)
        {
            BaseConnectionOverride connectionOverride = FindOverride(connection, overrideMode);
            return connectionOverride != null;
        }

        /// <summary>
        /// Only Session and Local are handled; All removes nothing and saves nothing.
        /// </summary>
        public static void ClearOverride(Connection connection, OverrideMode overrideMode)
        {
            if (connection == null)
                return;

            switch (overrideMode)
            {
                case OverrideMode.Session:
                    RemoveConnectionOverrideForConnection(connection.ID, m_lSessionOverrides);
                    SaveSessionOverrides();
                    break;
                case OverrideMode.Local:
                    RemoveConnectionOverrideForConnection(connection.ID, m_lLocalOverrides);
                    SaveLocalOverrides();
                    break;
            }
        }


        private static void RemoveConnectionOverrideForConnection(Guid connectionId, List<BaseConnectionOverride> lOverrides)
        {
            // Walking backwards keeps the indexes of unvisited items stable as entries are
            // removed, so every matching entry is dropped.
            for (int i = lOverrides.Count - 1; i >= 0; i--)
            {
                BaseConnectionOverride c = lOverrides[i];
                if (c.ConnectionID == connectionId)
                    lOverrides.Remove(c);
            }
        }

        /// <summary>
        /// The dataSource argument is not used; the current SessionOverrides string, possibly null,
        /// is pushed to AppRuntime inside a profiler scope.
        /// </summary>
        private static void OnSessionChanged(DataSourceBase dataSource)
        {
            using (Profiler.Begin(PM.DSV, true, ProfilerLevel.Basic))
            {
                if (!IsSecurityEnabled)
                    return;

                if (AppRuntime.IsRestricted)
                    return;

                AppRuntime.UpdateConnectionOverrides(SessionOverrides);
            }
        }

        private static void SaveLocalOverrides()
        {
            // An empty local list is stored as an empty string before the option extension is
            // saved.
            OptionManager.CurrentOptionExtension.ConnectionLocalOverrides = LocalOverrides;
            OptionManager.SaveOptionExtension();
        }

        /// <summary>
        /// With no current data source nothing is saved or pushed. When the runtime is restricted,
        /// the data source write is skipped but AppRuntime is still updated.
        /// </summary>
        private static void SaveSessionOverrides()
        {
            if (ConnectionService2.CurrentDataSource == null)
                return;

            string str = SessionOverrides;
            if (!AppRuntime.IsRestricted)
                ConnectionService2.CurrentDataSource.SaveConnectionOverrides(str);
            AppRuntime.UpdateConnectionOverrides(str);
        }
    }
}
