using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of PowerShell entries (no port): opens them with <c>pwsh -NoExit</c>.
	/// </summary>
	public sealed class BuiltInHandler58 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler58()
			: base(ConnectionType.Powershell, "PowerShell", 0, "pwsh -NoExit")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
