using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of External Application entries (no port): opens them with <c>{Host}</c>.
	/// </summary>
	public sealed class ExternalApplicationHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public ExternalApplicationHandler()
			: base(ConnectionType.ExternalTool, "External Application", 0, "{Host}")
		{
		}
	}
}
