using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of PowerShell Remote Console entries (port 5985): opens them with <c>pwsh -NoExit -Command Enter-PSSession -ComputerName {Host} -Port {Port}</c>.
	/// </summary>
	public sealed class PowerShellRemoteConsoleHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public PowerShellRemoteConsoleHandler()
			: base(ConnectionType.WindowsPowerShell, "PowerShell Remote Console", 5985, "pwsh -NoExit -Command Enter-PSSession -ComputerName {Host} -Port {Port}")
		{
		}
	}
}
