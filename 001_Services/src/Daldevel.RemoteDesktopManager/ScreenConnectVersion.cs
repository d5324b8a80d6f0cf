namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The ScreenConnect client version the entries open with.
	/// </summary>
	public enum ScreenConnectVersion
	{
		/// <summary>The installed client.</summary>
		Default = 0,

		/// <summary>Version 5 and later.</summary>
		Version5 = 1,

		/// <summary>Versions before 5.</summary>
		Legacy = 2
	}
}
