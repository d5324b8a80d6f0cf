using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Veeam Agent entries (no port): opens them with <c>veeamconfig ui</c>.
	/// </summary>
	public sealed class BuiltInHandler60 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler60()
			: base(ConnectionType.VeeamAgentSession, "Veeam Agent", 0, "veeamconfig ui")
		{
		}
	}
}
