using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Script entries (no port): opens them with <c>sh {Host}</c>.
	/// </summary>
	public sealed class ScriptHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public ScriptHandler()
			: base(ConnectionType.Script, "Script", 0, "sh {Host}")
		{
		}
	}
}
