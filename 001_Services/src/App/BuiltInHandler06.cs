using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Web Browser (http/https) entries (no port): opens them with <c>url {Address}</c>.
	/// </summary>
	public sealed class BuiltInHandler06 : WebConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler06()
			: base(ConnectionType.HttpConnection, "Web Browser (http/https)", 0, "url {Address}")
		{
		}
	}
}
