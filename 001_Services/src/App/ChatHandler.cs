using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Chat entries (no port): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class ChatHandler : WebConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public ChatHandler()
			: base(ConnectionType.Chat, "Chat", 0, "url {Address}")
		{
		}
	}
}
