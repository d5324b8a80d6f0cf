using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Windows Explorer entries (port 445): opens them with <c>url smb://{Host}/</c>.
	/// </summary>
	public sealed class WindowsExplorerHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public WindowsExplorerHandler()
			: base(ConnectionType.WindowsConnection, "Windows Explorer", 445, "url smb://{Host}/")
		{
		}
	}
}
