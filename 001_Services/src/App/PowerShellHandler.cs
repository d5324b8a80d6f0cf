using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of PowerShell entries (no port): opens them with <c>pwsh -NoExit</c>.
	/// </summary>
	public sealed class PowerShellHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public PowerShellHandler()
			: base(ConnectionType.Powershell, "PowerShell", 0, "pwsh -NoExit")
		{
		}
	}
}
