using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Chat entries (no port): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class BuiltInHandler74 : WebConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler74()
			: base(ConnectionType.Chat, "Chat", 0, "url {Address}")
		{
		}
	}
}
