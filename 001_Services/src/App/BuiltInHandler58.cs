using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of PowerShell entries (no port): opens them with <c>pwsh -NoExit</c>.
	/// </summary>
	public sealed class BuiltInHandler58 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler58()
			: base(ConnectionType.Powershell, "PowerShell", 0, "pwsh -NoExit")
		{
		}
	}
}
