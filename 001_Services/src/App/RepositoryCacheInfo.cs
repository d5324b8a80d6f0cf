using System;

namespace App
{
	/// <summary>
	/// What the offline cache of a server data source records of the repository whose entries it holds.
	/// </summary>
	[Serializable]
	public class RepositoryCacheInfo
	{
		/// <summary>
		/// Id of the repository cached (the empty GUID when none).
		/// </summary>
		public Guid ID { get; set; }

		/// <summary>
		/// Version stamp of the entries cached.
		/// </summary>
		public byte[] Version { get; set; }

		/// <summary>
		/// The entries were cached while the session was offline (they may be out of date).
		/// </summary>
		public bool SessionIsOffline { get; set; }
	}
}
