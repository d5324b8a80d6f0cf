using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Apple Remote Desktop entries (port 5900): opens them with <c>url vnc://{Host}:{Port}</c>.
	/// </summary>
	public sealed class BuiltInHandler54 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler54()
			: base(ConnectionType.Vnc, "Apple Remote Desktop", 5900, "url vnc://{Host}:{Port}")
		{
		}
	}
}
