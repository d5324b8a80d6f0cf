using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Windows Explorer entries (port 445): opens them with <c>url smb://{Host}/</c>.
	/// </summary>
	public sealed class BuiltInHandler30 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler30()
			: base(ConnectionType.WindowsConnection, "Windows Explorer", 445, "url smb://{Host}/")
		{
		}
	}
}
