using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Console Script entries (no port): opens them with <c>sh -c {Host}</c>.
	/// </summary>
	public sealed class ConsoleScriptHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public ConsoleScriptHandler()
			: base(ConnectionType.ConsoleScriptConnection, "Console Script", 0, "sh -c {Host}")
		{
		}
	}
}
