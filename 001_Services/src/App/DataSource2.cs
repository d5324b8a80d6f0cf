using System;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The view the host services (loading, rights, remote commands) have of a data source. It stands for
/// the <see cref="DataSourceBase"/> it wraps and converts to and from it implicitly.
/// </summary>
public sealed class DataSource2
{
	private readonly DataSourceBase source;

	private DataSource2(DataSourceBase source)
	{
		this.source = source;
	}

	/// <summary>
	/// The data source a host view stands for.
	/// </summary>
	public static implicit operator DataSourceBase(DataSource2 dataSource)
	{
		return dataSource == null ? null : dataSource.source;
	}

	/// <summary>
	/// The host view of a data source.
	/// </summary>
	public static implicit operator DataSource2(DataSourceBase dataSource)
	{
		return dataSource == null ? null : new DataSource2(dataSource);
	}

	/// <summary>Unique id of the data source definition.</summary>
	public Guid ID => source.ID;

	/// <summary>Name shown to the user.</summary>
	public string Name => source.Name;

	/// <summary>Kind of storage.</summary>
	public DataSourceType DataSourceType => source.DataSourceType;

	/// <summary>Whether the entries are cached locally.</summary>
	public bool CachingEnabled => source.CachingEnabled;

	/// <summary>Whether the data source has users, rights and server side features.</summary>
	public bool IsAdvancedDataSource => source.IsAdvancedDataSource;

	/// <summary>Whether the data source works offline.</summary>
	public bool SupportOfflineMode => source.SupportOfflineMode;

	/// <summary>Whether remote commands go through the data source.</summary>
	public bool SupportRemoteCommandsThroughDataSource => source.SupportRemoteCommandsThroughDataSource;

	/// <summary>Hash (version stamp) of the cached entries.</summary>
	public byte[] CacheHash => source.CacheHash;

	/// <summary>State of the local cache, for the logs.</summary>
	public string CacheState => source.CacheState;

	/// <summary>Whether a second factor is needed to open the data source.</summary>
	public bool IsTwoFactorRequired => source.IsTwoFactorRequired;

	/// <summary>How remote commands of the entries are run by default.</summary>
	public RemoteCommandMode RemoteCommandMode => source.RemoteCommandMode;

	/// <summary>Entries every user may see.</summary>
	public Connection[] GetAlwaysGrantedConnections()
	{
		return source.GetAlwaysGrantedConnections();
	}

	/// <summary>Settings of the data source, read with the data source's credentials.</summary>
	public DataSourceSettings GetDBManagerWithDSCredential()
	{
		return source.GetDBManagerWithDSCredential();
	}

	/// <summary>Opens the connection to the storage. False when it can't be opened.</summary>
	public bool OpenDBConnection()
	{
		return source.OpenDBConnection();
	}

	/// <summary>Same data source.</summary>
	public override bool Equals(object obj)
	{
		var other = obj as DataSource2;
		return other != null ? ReferenceEquals(other.source, source) : ReferenceEquals(obj, source);
	}

	/// <summary>Hash of the data source.</summary>
	public override int GetHashCode()
	{
		return source.GetHashCode();
	}

	/// <summary>Name of the data source.</summary>
	public override string ToString()
	{
		return source.ToString();
	}
}
