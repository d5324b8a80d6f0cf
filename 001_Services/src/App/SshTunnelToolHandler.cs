using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The SSH Tunnel session tool.
	/// </summary>
	public sealed class SshTunnelToolHandler : SessionToolConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public SshTunnelToolHandler()
			: base(SessionToolConnectionType.SSHTunnel, string.Empty, "SSH Tunnel")
		{
		}

		/// <summary>Creates the executor that runs the tool.</summary>
		public override ToolExecutor CreateExecutor()
		{
			return new ToolExecutor.Command("ssh", c => "-N -p " + (c.HostPort > 0 ? c.HostPort : 22) + " -- " + ClientLauncher.QuoteArgument((string.IsNullOrEmpty(c.HostUserName) ? string.Empty : c.HostUserName + "@") + c.Host));
		}
	}
}
