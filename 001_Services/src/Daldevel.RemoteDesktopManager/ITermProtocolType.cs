namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Protocol an iTerm entry opens.
	/// </summary>
	public enum ITermProtocolType
	{
		/// <summary>SSH.</summary>
		Ssh = 0,
		/// <summary>Telnet.</summary>
		Telnet
	}
}
