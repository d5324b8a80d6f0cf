namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of a session tool entry.
	/// </summary>
	public enum SessionToolConnectionType
	{
		IPScanner = 0,
		Macro = 1,
		PingHost = 2,
		PortScanner = 3,
		SSHTunnel = 4
	}
}
