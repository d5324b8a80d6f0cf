namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How a host is checked for availability.
	/// </summary>
	public enum PingConnectionMethod
	{
		Http = 0,
		IcmpHighPacket = 1,
		Ping = 2,
		PortScan = 3,
		Scan = 4,
		Tcp = 5,
		TCP_PORT = 6
	}
}
