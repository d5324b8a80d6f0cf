using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Active Directory Browser entries (port 389): opens them with <c>url ldap://{Host}:{Port}</c>.
	/// </summary>
	public sealed class ActiveDirectoryBrowserHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public ActiveDirectoryBrowserHandler()
			: base(ConnectionType.ActiveDirectoryBrowser, "Active Directory Browser", 389, "url ldap://{Host}:{Port}")
		{
		}
	}
}
