/*
 * Maps database provider and data source enum values to and from the display names in the
 * DataProvider and DataSource catalogs, and reads or rewrites single entries of a connection
 * string. Each method that parses a connection string uses OdbcConnectionStringBuilder and turns
 * any exception into an empty string. ResolveConnectionString drives the write path. It first
 * looks for a key from the caller's key family that is already in the string. If none is found, it
 * derives a provider-specific default from the family's first entry, then passes the chosen key to
 * SetConnectionStringValue. The only shared state is a lazily computed flag recording whether the
 * Oracle client assembly could be loaded.
 */
namespace App
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Linq;
    using global::Microsoft.Data.ConnectionUI;
    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager;
    using Daldevel.Utils;
    using System.Reflection;

    public static class ConnectionStringHelper
    {
        /// <summary>
        /// Null until IsDataAssemblyLoaded is first read. After that it holds the probe result, so
        /// later reads reuse it instead of probing again.
        /// </summary>
        private static bool? isDataAssemblyLoaded;

        /// <summary>
        /// Each read builds a new array, so callers can modify the result without affecting one
        /// another. EmptyProviderName yields an empty string, so the four-entry list is returned.
        /// </summary>
        public static string[] DataProviderNames
        {
            get
            {
                if (string.IsNullOrEmpty(EmptyProviderName))
                {
                    return new string[]
                    {
                        DataProvider.SqlDataProvider.DisplayName,
                        DataProvider.OracleDataProvider.DisplayName,
                        DataProvider.OleDBDataProvider.DisplayName,
                        DataProvider.OdbcDataProvider.DisplayName,
                    };
                }
                else
                {
                    return new string[]
                    {
                        DataProvider.SqlDataProvider.DisplayName,
                        DataProvider.OracleDataProvider.DisplayName,
                        DataProvider.OleDBDataProvider.DisplayName,
                        DataProvider.OdbcDataProvider.DisplayName,
                        EmptyProviderName
                    };
                }
            }
        }

        /// <summary>
        /// Lists the five built-in data source display names in the same order as the cases handled
        /// by GetDataSourceDisplayName. Each read returns a new array.
        /// </summary>
        public static string[] DataSourceNames
        {
            get
            {
                if (string.IsNullOrEmpty(EmptyProviderName))
                {
                    return new string[]
                    {
                        DataSource.SqlDataSource.DisplayName,
                        DataSource.SqlFileDataSource.DisplayName,
                        DataSource.OracleDataSource.DisplayName,
                        DataSource.AccessDataSource.DisplayName,
                        DataSource.OdbcDataSource.DisplayName,
                    };
                }
                else
                {
                    return new string[]
                    {
                        DataSource.SqlDataSource.DisplayName,
                        DataSource.SqlFileDataSource.DisplayName,
                        DataSource.OracleDataSource.DisplayName,
                        DataSource.AccessDataSource.DisplayName,
                        DataSource.OdbcDataSource.DisplayName,
                        EmptySourceName
                    };
                }
            }
        }

        /// <summary>
        /// Ordered driver entries. GetDefaultKey compares against index 0 to recognise this family,
        /// and GetDefaultConnectionStringKey picks entry 2 or 3 as a provider's default.
        /// </summary>
        public static string[] ConnectionStringKeys
        {
            get
            {
                return new string[]
                {
                    "Driver={SQL Server}",
                    "Driver={SQL Server Native Client 10.0}",
                    "Driver={SQL Server Native Client 11.0}",
                    "Driver={SQL Server Native Client 12.0}",
                    "Driver={SQL Server Native Client 13.0}",
                    "Driver={ODBC Driver 13 for SQL Server}",
                    "Driver={ODBC Driver 17 for SQL Server}",
                    "Driver={ODBC Driver 18 for SQL Server}"
                };
            }
        }

        /// <summary>
        /// On first access, probes for the System.Data.OracleClient assembly by partial name. A
        /// null result or any exception while loading counts as not loaded. The outcome is stored
        /// in isDataAssemblyLoaded, so the probe runs only while that field is still null.
        /// </summary>
        public static bool IsDataAssemblyLoaded
        {
            get
            {
                if (!isDataAssemblyLoaded.HasValue)
                {
                    try
                    {
                        Assembly assembly = Assembly.LoadWithPartialName("System.Data.OracleClient");
                        isDataAssemblyLoaded = assembly != null;
                    }
                    catch
                    {
                        isDataAssemblyLoaded = false;
                    }
                }
                return isDataAssemblyLoaded.GetValueOrDefault();
            }
        }

        /// <summary>
        /// GetDefaultKey recognises this family by its first entry, Server, and sends it to
        /// GetDefaultDatabaseKey. When ResolveConnectionString finds neither key in the string, the
        /// default becomes Server or Data Source depending on the provider.
        /// </summary>
        public static string[] DatabaseKeys
        {
            get
            {
                return new string[]
                {
                    "Server",
                    "Data Source"
                };
            }
        }

        /// <summary>
        /// Display name for the custom provider. GetProviderDisplayName and ParseDataProviderType
        /// both use it, so an empty display name maps to DataProviderCustom and back.
        /// </summary>
        public static string EmptyProviderName
        {
            get
            {
                return string.Empty;
            }
        }

        public static string EmptySourceName
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Family recognised by its first entry, Database. GetFirstConnectionStringValue with this
        /// family returns the value of the first of Database, Initial Catalog or Dbq that is
        /// present. A string holding both Database and Dbq therefore yields the Database value.
        /// </summary>
        public static string[] ServerKeys
        {
            get
            {
                return new string[]
                {
                    "Database",
                    "Initial Catalog",
                    "Dbq"
                };
            }
        }

        /// <summary>
        /// Inverse of ParseDataProviderType for the listed providers. For example,
        /// DataProviderCustom gives the empty EmptyProviderName, and parsing that empty string
        /// returns DataProviderCustom again. Any unlisted value also yields an empty string, which
        /// ParseDataProviderType reads back as Custom rather than the original value.
        /// </summary>
        public static string GetProviderDisplayName(ConnectionStringDataProviderType providerType)
        {
            switch (providerType)
            {
                case ConnectionStringDataProviderType.DataProviderMSSQL:
                    return DataProvider.SqlDataProvider.DisplayName;
                case ConnectionStringDataProviderType.DataProviderOracle:
                    return DataProvider.OracleDataProvider.DisplayName;
                case ConnectionStringDataProviderType.DataProviderOLEDB:
                    return DataProvider.OleDBDataProvider.DisplayName;
                case ConnectionStringDataProviderType.DataProviderODBC:
                    return DataProvider.OdbcDataProvider.DisplayName;
                case ConnectionStringDataProviderType.DataProviderCustom:
                    return EmptyProviderName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Compares with ordinal string equality in a fixed order. Any name that matches nothing
        /// falls back to DataProviderMSSQL, so an unknown or misspelled name becomes the SQL Server
        /// provider instead of raising an error.
        /// </summary>
        public static ConnectionStringDataProviderType ParseDataProviderType(string displayName)
        {
            if (DataProvider.OdbcDataProvider.DisplayName == displayName)
            {
                return ConnectionStringDataProviderType.DataProviderODBC;
            }
            else if (EmptyProviderName == displayName)
            {
                return ConnectionStringDataProviderType.DataProviderCustom;
            }
            else if (DataProvider.SqlDataProvider.DisplayName == displayName)
            {
                return ConnectionStringDataProviderType.DataProviderMSSQL;
            }
            else if (DataProvider.OracleDataProvider.DisplayName == displayName)
            {
                return ConnectionStringDataProviderType.DataProviderOracle;
            }
            else if (DataProvider.OleDBDataProvider.DisplayName == displayName)
            {
                return ConnectionStringDataProviderType.DataProviderOLEDB;
            }

            return ConnectionStringDataProviderType.DataProviderMSSQL;
        }

        /// <summary>
        /// Returns the display names of the providers attached to the matching DataSource, in their
        /// stored order. DataSourceCustom and unlisted values have no DataSource, so the
        /// null-conditional call is skipped and an empty array is returned.
        /// </summary>
        public static string[] GetProviderNamesForSource(ConnectionStringDataSourceType sourceType)
        {
            DataSource dataSource = GetDataSource(sourceType);

            List<string> names = new List<string>();

            dataSource?.Providers.ForEach(provider => names.Add(provider.DisplayName));

            return names.ToArray();
        }

        /// <summary>
        /// Custom maps to EmptySourceName, and ParseDataSourceType turns that empty name back into
        /// DataSourceCustom.
        /// </summary>
        public static string GetDataSourceDisplayName(ConnectionStringDataSourceType sourceType)
        {
            switch (sourceType)
            {
                case ConnectionStringDataSourceType.DataSourceMSSQL:
                    return DataSource.SqlDataSource.DisplayName;
                case ConnectionStringDataSourceType.DataSourceMSSQLFile:
                    return DataSource.SqlFileDataSource.DisplayName;
                case ConnectionStringDataSourceType.DataSourceOracle:
                    return DataSource.OracleDataSource.DisplayName;
                case ConnectionStringDataSourceType.DataSourceAccess:
                    return DataSource.AccessDataSource.DisplayName;
                case ConnectionStringDataSourceType.DataSourceODBC:
                    return DataSource.OdbcDataSource.DisplayName;
                case ConnectionStringDataSourceType.DataSourceCustom:
                    return EmptySourceName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// As in ParseDataProviderType, any name that matches none of the checks falls back to
        /// DataSourceMSSQL.
        /// </summary>
        public static ConnectionStringDataSourceType ParseDataSourceType(string displayName)
        {
            if (DataSource.AccessDataSource.DisplayName == displayName)
            {
                return ConnectionStringDataSourceType.DataSourceAccess;
            }
            else if (DataSource.OdbcDataSource.DisplayName == displayName)
            {
                return ConnectionStringDataSourceType.DataSourceODBC;
            }
            else if (DataSource.OracleDataSource.DisplayName == displayName)
            {
                return ConnectionStringDataSourceType.DataSourceOracle;
            }
            else if (DataSource.SqlDataSource.DisplayName == displayName)
            {
                return ConnectionStringDataSourceType.DataSourceMSSQL;
            }
            else if (DataSource.SqlFileDataSource.DisplayName == displayName)
            {
                return ConnectionStringDataSourceType.DataSourceMSSQLFile;
            }
            else if (EmptySourceName == displayName)
            {
                return ConnectionStringDataSourceType.DataSourceCustom;
            }

            return ConnectionStringDataSourceType.DataSourceMSSQL;
        }

        /// <summary>
        /// Parses the whole string once and tries the keys in the caller's order, returning the
        /// value of the first one present; the builder matches keys without regard to case. For
        /// example, "Driver={x};Dbq=C:\db.mdb" with ServerKeys misses Database and Initial Catalog
        /// and returns C:\db.mdb. An empty input, no matching key and an unparsable string all give
        /// an empty string, so callers cannot tell these cases apart.
        /// </summary>
        public static string GetFirstConnectionStringValue(string connectionString, IEnumerable<string> keys)
        {
            if (string.IsNullOrEmpty(connectionString))
                return string.Empty;

            try
            {
                OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(connectionString);

                foreach (var key in keys)
                {
                    object value;
                    if (builder.TryGetValue(key, out value))
                    {
                        return value.ToString();
                    }
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true for three vault-backed shapes. These are a CredentialEntryVault connection
        /// whose credentials are also of the CredentialEntryVault kind, a Group whose group type is
        /// VaultFile, and any SessionVault connection. A null connection gives false. Credentials
        /// and GroupDetails are read directly, so they must be set for those connection types.
        /// </summary>
        public static bool IsCredentialOrGroupConnection(Connection connection)
        {
            if (connection == null)
                return false;

            ConnectionType connectionType = connection.ConnectionType;

            switch (connectionType)
            {
                case ConnectionType.CredentialEntryVault:
                    return connection.Credentials.CredentialType == CredentialResolverConnectionType.CredentialEntryVault;
                case ConnectionType.Group:
                    return connection.GroupDetails.GroupType == GroupConnectionType.VaultFile;
                default:
                    if (connectionType == ConnectionType.SessionVault)
                        return true;
                    return false;
            }
        }

        /// <summary>
        /// Worked case: an empty connection string, ServerKeys, value db1 and DataProviderODBC find
        /// no existing key. GetDefaultKey then matches Database, and GetDefaultServerKey gives
        /// Initial Catalog, producing Initial Catalog=db1. With DataProviderCustom the same call
        /// gets an empty key and returns an empty string, dropping any input string. An empty value
        /// clears the chosen key instead of setting it.
        /// </summary>
        public static string ResolveConnectionString(string connectionString, string[] keys, string value, ConnectionStringDataProviderType providerType)
        {
            // Returns early only when both the string and the new value are empty. An empty string
            // with a value falls through, so a new entry can be created.
            if (string.IsNullOrEmpty(connectionString))
            {
                if (string.IsNullOrEmpty(value))
                {
                    return string.Empty;
                }
            }

            string key = FindExistingKey(connectionString, keys);

            if (string.IsNullOrEmpty(key))
            {
                // keys[0] identifies the key family the caller passed, so keys must have at least
                // one element. A default exists only if that element equals the first entry of
                // ConnectionStringKeys, ServerKeys or DatabaseKeys.
                key = GetDefaultKey(providerType, keys[0]);
            }
            // An empty key here means neither an existing nor a default key applies, for example a
            // custom provider with ServerKeys.
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }

            return SetConnectionStringValue(connectionString, key, value);
        }

        /// <summary>
        /// Used by GetProviderNamesForSource. Returns null for DataSourceCustom and any other
        /// unlisted value.
        /// </summary>
        private static DataSource GetDataSource(ConnectionStringDataSourceType sourceType)
        {
            switch (sourceType)
            {
                case ConnectionStringDataSourceType.DataSourceMSSQL:
                    return DataSource.SqlDataSource;
                case ConnectionStringDataSourceType.DataSourceMSSQLFile:
                    return DataSource.SqlFileDataSource;
                case ConnectionStringDataSourceType.DataSourceOracle:
                    return DataSource.OracleDataSource;
                case ConnectionStringDataSourceType.DataSourceAccess:
                    return DataSource.AccessDataSource;
                case ConnectionStringDataSourceType.DataSourceODBC:
                    return DataSource.OdbcDataSource;
                default:
                    return null;
            }
        }

        /// <summary>
        /// MSSQL, Oracle, Custom and unlisted providers get ConnectionStringKeys[2]; OLE DB and
        /// ODBC get ConnectionStringKeys[3].
        /// </summary>
        private static string GetDefaultConnectionStringKey(ConnectionStringDataProviderType providerType)
        {
            switch (providerType)
            {
                case ConnectionStringDataProviderType.DataProviderMSSQL:
                case ConnectionStringDataProviderType.DataProviderOracle:
                case ConnectionStringDataProviderType.DataProviderCustom:
                    return ConnectionStringKeys[2];
                case ConnectionStringDataProviderType.DataProviderOLEDB:
                case ConnectionStringDataProviderType.DataProviderODBC:
                    return ConnectionStringKeys[3];
                default:
                    return ConnectionStringKeys[2];
            }
        }

        /// <summary>
        /// Only the family's first element is compared. A keys array in another order, or any other
        /// array, matches no branch and gets an empty string.
        /// </summary>
        private static string GetDefaultKey(ConnectionStringDataProviderType providerType, string key)
        {
            if (key == ConnectionStringKeys[0])
            {
                return GetDefaultConnectionStringKey(providerType);
            }
            else if (key == ServerKeys[0])
            {
                return GetDefaultServerKey(providerType);
            }
            else if (key == DatabaseKeys[0])
            {
                return GetDefaultDatabaseKey(providerType);
            }

            return string.Empty;
        }

        /// <summary>
        /// Default for the DatabaseKeys family: Data Source for OLE DB and ODBC, and Server for
        /// every other provider.
        /// </summary>
        private static string GetDefaultDatabaseKey(ConnectionStringDataProviderType providerType)
        {
            switch (providerType)
            {
                case ConnectionStringDataProviderType.DataProviderMSSQL:
                case ConnectionStringDataProviderType.DataProviderOracle:
                case ConnectionStringDataProviderType.DataProviderCustom:
                    return "Server";
                case ConnectionStringDataProviderType.DataProviderOLEDB:
                case ConnectionStringDataProviderType.DataProviderODBC:
                    return "Data Source";
                default:
                    return "Server";
            }
        }

        /// <summary>
        /// Default for the ServerKeys family. The empty string for DataProviderCustom makes
        /// ResolveConnectionString return an empty string instead of adding an entry.
        /// </summary>
        private static string GetDefaultServerKey(ConnectionStringDataProviderType providerType)
        {
            switch (providerType)
            {
                case ConnectionStringDataProviderType.DataProviderMSSQL:
                case ConnectionStringDataProviderType.DataProviderOracle:
                    return "Database";
                case ConnectionStringDataProviderType.DataProviderCustom:
                    return string.Empty;
                case ConnectionStringDataProviderType.DataProviderOLEDB:
                case ConnectionStringDataProviderType.DataProviderODBC:
                    return "Initial Catalog";
                default:
                    return "Database";
            }
        }

        /// <summary>
        /// Returns the first key, in the caller's order, that the parsed string contains. When both
        /// Database and Initial Catalog are present, the entry earlier in the family is the one
        /// updated. Empty or unparsable input yields an empty string, which ResolveConnectionString
        /// treats as no key found.
        /// </summary>
        private static string FindExistingKey(string connectionString, IEnumerable<string> keys)
        {
            if (string.IsNullOrEmpty(connectionString))
                return string.Empty;

            try
            {
                OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(connectionString);

                foreach (var key in keys)
                {
                    if (builder.ContainsKey(key))
                    {
                        return key;
                    }
                }

                return string.Empty;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Rebuilds the output from the parsed entries rather than editing the text in place. For
        /// example, "Server=s;Database=old" with key Database and value new keeps Server=s and
        /// replaces old with new.
        /// </summary>
        private static string SetConnectionStringValue(string connectionString, string key, string value)
        {
            if (string.IsNullOrEmpty(connectionString) && string.IsNullOrEmpty(value))
                return string.Empty;

            try
            {
                OdbcConnectionStringBuilder builder = new OdbcConnectionStringBuilder(connectionString);

                // An existing key is removed first and added back only for a non-empty value, so
                // passing an empty value deletes the entry.
                if (builder.ContainsKey(key))
                {
                    bool removed = builder.Remove(key);
                    if (!string.IsNullOrEmpty(value))
                    {
                        builder.Add(key, value);
                    }
                    return builder.ConnectionString;
                }

                // A missing key is added only when there is a value. An empty value returns the
                // parsed string without changes.
                if (!string.IsNullOrEmpty(value))
                {
                    builder.Add(key, value);
                }

                return builder.ConnectionString;
            }
            catch (Exception)
            {
                // An unparsable input string, or a key or value the builder rejects, yields an
                // empty string rather than the original input.
                return string.Empty;
            }
        }
    }
}
