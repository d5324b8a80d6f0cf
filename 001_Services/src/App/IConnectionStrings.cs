using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The data providers, data sources and keys of database connection strings, and setting a key in one.
	/// </summary>
	public interface IConnectionStrings
	{
		/// <summary>Gets the display names of the data providers.</summary>
		string[] ProviderNames { get; }

		/// <summary>Gets the display names of the data sources.</summary>
		string[] SourceNames { get; }

		/// <summary>Gets the keys naming the server of a connection string.</summary>
		string[] ProviderKeys { get; }

		/// <summary>Gets the keys naming the database of a connection string.</summary>
		string[] SourceKeys { get; }

		/// <summary>Gets the display name of a data provider.</summary>
		string GetProviderName(ConnectionStringDataProviderType providerType);

		/// <summary>Gets the data provider of a display name.</summary>
		ConnectionStringDataProviderType ParseProviderType(string name);

		/// <summary>Gets the display names of the data providers reaching a data source.</summary>
		string[] GetSourceNames(ConnectionStringDataSourceType sourceType);

		/// <summary>Gets the display name of a data source.</summary>
		string GetSourceName(ConnectionStringDataSourceType sourceType);

		/// <summary>Gets the data source of a display name.</summary>
		ConnectionStringDataSourceType ParseSourceType(string name);

		/// <summary>Sets the first of <paramref name="keys"/> found (else the provider's default key) to <paramref name="value"/>.</summary>
		string BuildConnectionString(string connectionString, string[] keys, string value, ConnectionStringDataProviderType providerType);
	}
}
