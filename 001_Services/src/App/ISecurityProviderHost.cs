using App;

/// <summary>
/// A security provider as seen by the data sources and the role facades: it has a name and can be
/// configured for a data source.
/// </summary>
public interface ISecurityProviderHost
{
	/// <summary>
	/// Gets the name of the provider.
	/// </summary>
	string Name { get; }

	/// <summary>
	/// Configures the provider for a data source.
	/// </summary>
	/// <param name="dataSource">The data source.</param>
	/// <param name="settings">The provider settings.</param>
	/// <returns><c>true</c> when the entries must be encrypted again.</returns>
	bool Configure(DataSourceBase dataSource, ProviderSettings settings);
}
