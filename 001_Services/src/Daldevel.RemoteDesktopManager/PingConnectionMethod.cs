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
		Scan = 4,
		PortScan = Scan,
		Tcp = Scan,
		TCP_PORT = Scan
	}
}
