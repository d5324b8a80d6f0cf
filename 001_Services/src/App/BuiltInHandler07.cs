using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of FTP entries (port 21): opens them with <c>url ftp://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class BuiltInHandler07 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler07()
			: base(ConnectionType.FtpConnection, "FTP", 21, "url ftp://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
