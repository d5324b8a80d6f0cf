using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Splashtop entries (no port): opens them with <c>url st-business://com.splashtop.business?account={UserName}&amp;computer={Host}</c>.
	/// </summary>
	public sealed class SplashtopHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SplashtopHandler()
			: base(ConnectionType.SplAssSession, "Splashtop", 0, "url st-business://com.splashtop.business?account={UserName}&computer={Host}")
		{
		}
	}
}
