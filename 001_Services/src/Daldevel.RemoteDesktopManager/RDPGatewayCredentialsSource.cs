namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How a remote desktop gateway is logged on to.
	/// </summary>
	public enum RDPGatewayCredentialsSource
	{
		NTLM = 0,
		Password = 1,
		SmartCard = 2,
		Token = 3
	}
}
