using App;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// A session shown inside the application (in a tab or an undocked window) rather than by an outside program.
	/// </summary>
	public abstract class EmbeddedConnection : OpenResult
	{
		/// <summary>
		/// Initializes an embedded session; it doesn't end with any process.
		/// </summary>
		protected EmbeddedConnection()
		{
			this.TerminateConnectionWhenProcessTerminate = false;
		}
	}
}
