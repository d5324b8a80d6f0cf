namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Application that opens the VPN of an entry.
	/// </summary>
	public enum VPNApplication
	{
		None = 0,
		Anyconnect = 1,
		CheckPointVPN = 2,
		FortiClientIPSec = 3,
		NetExpress = 4,
		AviatrixVPNClient = 5,
		AzureVpnClient = 6,
		CheckPoint = 7,
		CiscoAnyConnect = Anyconnect,
		FortiClient = 9,
		GlobalProtect = 10,
		Jump = 11,
		LOGMEIN_HAMMACHI = 12,
		MySessionPath = 13,
		OpenVPN = 14,
		PulseSecure = 15,
		RemoteDesktopManager = 16,
		SonicWall = 17,
		TEAMVIEWER = 18,
		VPNC = 19,
		WatchGuard = 20,
		AddOn = 21,
		PULSE_SECURE = PulseSecure
	}
}
