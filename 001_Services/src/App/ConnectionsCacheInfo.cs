using System;

namespace App
{
	/// <summary>
	/// What the offline cache of a cloud data source records of the entries it holds.
	/// </summary>
	[Serializable]
	public class ConnectionsCacheInfo
	{
		/// <summary>
		/// Id of the connection cache the entries came with (the empty GUID when none).
		/// </summary>
		public Guid CacheID { get; set; }

		/// <summary>
		/// Version stamp of the entries cached.
		/// </summary>
		public byte[] Version { get; set; }

		/// <summary>
		/// The cache could not be read or written completely.
		/// </summary>
		public bool IsError { get; set; }
	}
}
