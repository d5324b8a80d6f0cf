using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SSH Terminal entries (port 22): opens them with <c>ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler52 : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler52()
			: base(ConnectionType.SshShell, "SSH Terminal", 22, "ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}")
		{
		}
	}
}
