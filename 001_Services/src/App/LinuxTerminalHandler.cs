using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Linux Terminal entries (port 22): opens them with <c>ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}</c>.
	/// </summary>
	public sealed class LinuxTerminalHandler : PrivateKeyConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public LinuxTerminalHandler()
			: base(ConnectionType.LinuxConnection, "Linux Terminal", 22, "ssh [-i {KeyFile}] -p {Port} [{UserName}@]{Host}")
		{
		}
	}
}
