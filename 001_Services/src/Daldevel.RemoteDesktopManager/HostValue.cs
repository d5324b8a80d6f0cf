namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Which value of an entry names its host.
	/// </summary>
	public enum HostValue
	{
		/// <summary>The host field.</summary>
		Host = 0,

		/// <summary>The entry name.</summary>
		Name = 1,

		/// <summary>The host with its port.</summary>
		HostAndPort = 2
	}
}
