using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Oracle SQL Developer entries (port 1521): opens them with <c>sqldeveloper</c>.
	/// </summary>
	public sealed class BuiltInHandler26 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler26()
			: base(ConnectionType.OracleSQLDeveloperSession, "Oracle SQL Developer", 1521, "sqldeveloper")
		{
		}
	}
}
