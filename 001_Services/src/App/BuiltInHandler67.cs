using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of FTP Browser entries (port 21): opens them with <c>url ftp://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class BuiltInHandler67 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler67()
			: base(ConnectionType.FTP, "FTP Browser", 21, "url ftp://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
