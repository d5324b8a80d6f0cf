using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of WinSCP entries (port 22): opens them with <c>winscp sftp://[{UserName}@]{Host}:{Port}/</c>.
	/// </summary>
	public sealed class WinScpHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public WinScpHandler()
			: base(ConnectionType.WinSCP, "WinSCP", 22, "winscp sftp://[{UserName}@]{Host}:{Port}/")
		{
		}
	}
}
