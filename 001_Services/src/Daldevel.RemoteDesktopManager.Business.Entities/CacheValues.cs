using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// The cache identifiers and version of a server data source, compared with the local cache to know
	/// whether it is stale.
	/// </summary>
	[Serializable]
	public class CacheValues
	{
		/// <summary>Gets or sets the identifier of the entries' cache.</summary>
		public string ConnectionCacheID { get; set; }

		/// <summary>Gets or sets the identifier of the intelligent cache.</summary>
		public string IntelligentCacheID { get; set; }

		/// <summary>Gets or sets the highest version of the entries.</summary>
		public byte[] Version { get; set; }
	}
}
