namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the Intel AMT web interface is reached.
	/// </summary>
	public enum IntelAMTWebSecurityType
	{
		/// <summary>HTTP (port 16992).</summary>
		HTTP = 0,

		/// <summary>HTTPS (port 16993).</summary>
		HTTPS = 1
	}
}
