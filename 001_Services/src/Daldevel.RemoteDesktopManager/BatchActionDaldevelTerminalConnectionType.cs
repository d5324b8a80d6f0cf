namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of the terminal entries made by a conversion.
	/// </summary>
	public enum BatchActionDaldevelTerminalConnectionType
	{
		/// <summary>Telnet.</summary>
		Telnet = 0,
		/// <summary>SSH 2.</summary>
		SSH2,
		/// <summary>Raw socket.</summary>
		Raw,
		/// <summary>XMODEM transfer.</summary>
		XModem,
		/// <summary>ZMODEM transfer.</summary>
		ZModem,
		/// <summary>Through a Remote Desktop gateway.</summary>
		GatewayRDG,
		/// <summary>Through a Remote Desktop connection broker.</summary>
		GatewayRDCB
	}
}
