namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Event raised by an SSH terminal connection.
	/// </summary>
	public enum SshTerminalConnectionEventCode
	{
		ConnectionEstablishmentFatalError = 0,
		ConnectionFatalError = 1,
		KeyError = 2,
		TunnelEstablishmentFatalError = 3,
		UserAuthenticationFailed = 4
	}
}
