using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Microsoft SQL Server entries (port 1433): opens them with <c>sqlcmd -S {Host},{Port} [-U {UserName}]</c>.
	/// </summary>
	public sealed class SqlServerHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public SqlServerHandler()
			: base(ConnectionType.SQLServer, "Microsoft SQL Server", 1433, "sqlcmd -S {Host},{Port} [-U {UserName}]")
		{
		}
	}
}
