namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Protocol of the PuTTY entries made from terminal entries.
	/// </summary>
	public enum BatchActionPuttyRebexConnectionType
	{
		/// <summary>SSH.</summary>
		Ssh = 0,
		/// <summary>Telnet.</summary>
		Telnet,
		/// <summary>Rlogin.</summary>
		Rlogin,
		/// <summary>Raw socket.</summary>
		Raw
	}
}
