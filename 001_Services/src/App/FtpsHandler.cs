using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of FTPS entries (port 990): opens them with <c>url ftps://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class FtpsHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public FtpsHandler()
			: base(ConnectionType.FTPS, "FTPS", 990, "url ftps://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
