using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of TeamViewer entries (no port): opens them with <c>teamviewer --id {Host}</c>.
	/// </summary>
	public sealed class TeamViewerHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public TeamViewerHandler()
			: base(ConnectionType.TeamViewerConnection, "TeamViewer", 0, "teamviewer --id {Host}")
		{
		}
	}
}
