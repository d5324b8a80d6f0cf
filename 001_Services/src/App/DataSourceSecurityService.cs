using System;
using System.Collections.Generic;
using App;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Decides whether the current application may use a data source and applies the data source's
/// settings (offline mode, read-only) to it. The decision is cached per data source.
/// </summary>
public static class DataSourceSecurityService
{
	private static readonly Dictionary<Guid, bool> accessCache = new Dictionary<Guid, bool>();
	private static readonly object syncRoot = new object();

	/// <summary>
	/// Whether the settings of <paramref name="dataSource"/> let this application open it.
	/// </summary>
	public static bool CanAccessDataSource(DataSourceBase dataSource)
	{
		if (dataSource == null)
		{
			return false;
		}

		lock (syncRoot)
		{
			bool allowed;
			if (accessCache.TryGetValue(dataSource.ID, out allowed))
			{
				return allowed;
			}
		}

		var settings = dataSource.GetDBManagerWithDSCredential();
		var result = settings == null || (settings.AllowAccessMacRDM || settings.AllowAccessMacPVM);

		lock (syncRoot)
		{
			accessCache[dataSource.ID] = result;
		}
		return result;
	}

	/// <summary>
	/// Applies the settings of <paramref name="dataSource"/>: offline mode allowed or not, read-only when access is refused.
	/// </summary>
	public static void ApplyDataSourceRights(DataSourceBase dataSource)
	{
		var source = dataSource;
		if (source == null)
		{
			return;
		}

		var settings = dataSource.GetDBManagerWithDSCredential();
		if (settings != null && !settings.AllowOfflineMode && source.OfflineMode != OfflineMode.Offline)
		{
			source.OfflineMode = OfflineMode.Disabled;
		}

		if (!CanAccessDataSource(dataSource))
		{
			source.IsReadOnly = true;
		}
	}

	/// <summary>
	/// Forgets the decision taken for <paramref name="dataSource"/>.
	/// </summary>
	public static void ClearCache(DataSourceBase dataSource)
	{
		if (dataSource == null)
		{
			return;
		}
		lock (syncRoot)
		{
			accessCache.Remove(dataSource.ID);
		}
	}
}
