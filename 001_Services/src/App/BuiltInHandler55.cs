using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Console Script entries (no port): opens them with <c>sh -c {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler55 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler55()
			: base(ConnectionType.ConsoleScriptConnection, "Console Script", 0, "sh -c {Host}")
		{
		}
	}
}
