namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// The transport FreeRDP uses to reach an RD gateway.
	/// </summary>
	public enum FreeRDPGatewayTransport
	{
		/// <summary>HTTP first, then RPC.</summary>
		Auto = 0,

		/// <summary>HTTP.</summary>
		Http = 1,

		/// <summary>RPC.</summary>
		Rpc = 2
	}
}
