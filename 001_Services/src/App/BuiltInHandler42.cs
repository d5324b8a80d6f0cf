using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of AS/400 Terminal entries (port 23): opens them with <c>tn5250 {Host}:{Port}</c>.
	/// </summary>
	public sealed class BuiltInHandler42 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler42()
			: base(ConnectionType.AS400Terminal, "AS/400 Terminal", 23, "tn5250 {Host}:{Port}")
		{
		}
	}
}
