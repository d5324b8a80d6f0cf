using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SSH Shell entries (port 22): opens them with <c>ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class SshShellHandler : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SshShellHandler()
			: base(ConnectionType.SshConnection, "SSH Shell", 22, "ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}")
		{
		}
	}
}
