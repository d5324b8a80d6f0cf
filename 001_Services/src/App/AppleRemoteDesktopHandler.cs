using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Apple Remote Desktop entries (port 5900): opens them with <c>url vnc://{Host}:{Port}</c>.
	/// </summary>
	public sealed class AppleRemoteDesktopHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public AppleRemoteDesktopHandler()
			: base(ConnectionType.Vnc, "Apple Remote Desktop", 5900, "url vnc://{Host}:{Port}")
		{
		}
	}
}
