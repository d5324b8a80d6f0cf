namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What the offline cache may hold.
	/// </summary>
	public enum OfflineSecurity
	{
		/// <summary>No offline cache.</summary>
		Disabled = 0,

		/// <summary>A read-only cache.</summary>
		ReadOnly = 1,

		/// <summary>A cache that records changes made offline.</summary>
		ReadWrite = 2
	}
}
