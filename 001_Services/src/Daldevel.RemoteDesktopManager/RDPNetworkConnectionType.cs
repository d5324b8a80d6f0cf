namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Network speed a remote desktop session is tuned for (the values of the "connection type" setting of .rdp files).
	/// </summary>
	public enum RDPNetworkConnectionType
	{
		None = 0,
		Modem = 1,
		Bps128 = 2,
		Bps256 = 3,
		Broadband = 4,
		Wan = 5,
		Lan = 6
	}
}
