using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Veeam Agent entries (no port): opens them with <c>veeamconfig ui</c>.
	/// </summary>
	public sealed class VeeamAgentHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public VeeamAgentHandler()
			: base(ConnectionType.VeeamAgentSession, "Veeam Agent", 0, "veeamconfig ui")
		{
		}
	}
}
