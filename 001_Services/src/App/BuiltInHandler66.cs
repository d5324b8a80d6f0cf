using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of SFTP Browser entries (port 22): opens them with <c>url sftp://[{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class BuiltInHandler66 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler66()
			: base(ConnectionType.SFTP, "SFTP Browser", 22, "url sftp://[{UserName}@]{Host}:{Port}")
		{
		}
	}
}
