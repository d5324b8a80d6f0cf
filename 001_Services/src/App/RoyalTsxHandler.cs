using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Royal TSX entries (no port): opens them with <c>url rtsx://{Host}</c>.
	/// </summary>
	public sealed class RoyalTsxHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public RoyalTsxHandler()
			: base(ConnectionType.RoyalTlsConnection, "Royal TSX", 0, "url rtsx://{Host}")
		{
		}
	}
}
