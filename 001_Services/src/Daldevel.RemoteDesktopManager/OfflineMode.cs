namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How a data source behaves when it can't reach its storage.
	/// </summary>
	public enum OfflineMode
	{
		None = 0,
		Disabled = 1,
		ReadWrite = 2,
		Offline = 3,
		Online = 4,
		Cache = 5,
		Compatible = 6,
		Inherited = 7,
		NotAllowed = 8,
		PendingOffline = 9,
		RestrictedOffline = 10,
		SupportSessionCaching = 11,
		UseMyLocalCache = 12,
		WorkOffline = 13,
		On = 14
	}
}
