namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Which versions the automatic update offers.
	/// </summary>
	public enum AutoUpdateType
	{
		/// <summary>The released versions.</summary>
		Release = 0,

		/// <summary>The released and the beta versions.</summary>
		Beta = 1
	}
}
