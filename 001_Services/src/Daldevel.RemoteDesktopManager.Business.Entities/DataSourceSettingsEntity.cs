using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// Settings of a data source as exchanged with a server: the xml of the settings and the cache ids.
	/// </summary>
	[Serializable]
	public class DataSourceSettingsEntity
	{
		/// <summary>
		/// Settings of the data source (xml).
		/// </summary>
		public string Settings { get; set; }

		/// <summary>
		/// Whether the data source may be used offline.
		/// </summary>
		public bool AllowOfflineMode { get; set; }

		/// <summary>
		/// Days the offline cache stays usable (0: no limit).
		/// </summary>
		public int OfflineModeExpiration { get; set; }

		/// <summary>
		/// Id of the connection cache on the server.
		/// </summary>
		public string ConnectionCacheID { get; set; }

		/// <summary>
		/// Id of the intelligent cache on the server.
		/// </summary>
		public string IntelligentCacheID { get; set; }


		/// <summary>
		/// The answer includes the entries.
		/// </summary>
		public bool IncludeConnections { get; set; }

		/// <summary>
		/// The entries did not change since the version the client has: <see cref="Connections"/> is empty.
		/// </summary>
		public bool IsConnectionCached { get; set; }

		/// <summary>
		/// Entries of the data source.
		/// </summary>
		public ConnectionInfoEntity[] Connections { get; set; }

		/// <summary>
		/// Version stamp of the entries.
		/// </summary>
		public byte[] Version { get; set; }

		/// <summary>
		/// Repository the settings belong to.
		/// </summary>
		public RepositoryEntity Repository { get; set; }

		/// <summary>
		/// Id of the repository the settings belong to.
		/// </summary>
		public string RepositoryID { get; set; }
	}
}
