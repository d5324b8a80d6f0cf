using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Folder Link entries (no port): opens them with <c>url file://{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler73 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler73()
			: base(ConnectionType.FolderLink, "Folder Link", 0, "url file://{Host}")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
