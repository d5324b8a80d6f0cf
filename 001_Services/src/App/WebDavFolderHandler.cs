using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of WebDAV Folder entries (port 80): opens them with <c>url dav://{Host}:{Port}</c>.
	/// </summary>
	public sealed class WebDavFolderHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public WebDavFolderHandler()
			: base(ConnectionType.WebDav, "WebDAV Folder", 80, "url dav://{Host}:{Port}")
		{
		}
	}
}
