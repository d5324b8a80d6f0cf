using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of External Program entries (no port): opens them with <c>{Host}</c>.
	/// </summary>
	public sealed class ExternalProgramHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public ExternalProgramHandler()
			: base(ConnectionType.External, "External Program", 0, "{Host}")
		{
		}
	}
}
