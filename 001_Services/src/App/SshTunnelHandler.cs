using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SSH Tunnel entries (port 22): opens them with <c>ssh -N [-i {KeyFile}] -p {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class SshTunnelHandler : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SshTunnelHandler()
			: base(ConnectionType.SshTunnelConnection, "SSH Tunnel", 22, "ssh -N [-i {KeyFile}] -p {Port} [{UserName}@]{Host}")
		{
		}
	}
}
