namespace App
{
	/// <summary>
	/// Offline status of a data source.
	/// </summary>
	public enum OfflineStatus
	{
		/// <summary>No offline cache.</summary>
		NotCached,

		/// <summary>Online, with an offline cache.</summary>
		Cached,

		/// <summary>Offline, working on its cache.</summary>
		Offline,

		/// <summary>Offline, with changes not sent to the data source yet.</summary>
		Modified
	}
}
