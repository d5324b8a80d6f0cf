using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SSH Terminal entries (port 22): opens them with <c>ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class SshTerminalHandler : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SshTerminalHandler()
			: base(ConnectionType.SshShell, "SSH Terminal", 22, "ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}")
		{
		}
	}
}
