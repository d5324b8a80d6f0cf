using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Oracle SQL Developer entries (port 1521): opens them with <c>sqldeveloper</c>.
	/// </summary>
	public sealed class OracleSqlDeveloperHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public OracleSqlDeveloperHandler()
			: base(ConnectionType.OracleSQLDeveloperSession, "Oracle SQL Developer", 1521, "sqldeveloper")
		{
		}
	}
}
