using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of MySQL Workbench entries (port 3306): opens them with <c>mysql-workbench --query [{UserName}@]{Host}:{Port}</c>.
	/// </summary>
	public sealed class MySqlWorkbenchHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public MySqlWorkbenchHandler()
			: base(ConnectionType.MySQLWorkbenchConnection, "MySQL Workbench", 3306, "mysql-workbench --query [{UserName}@]{Host}:{Port}")
		{
		}
	}
}
