using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of External Program entries (no port): opens them with <c>{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler71 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler71()
			: base(ConnectionType.External, "External Program", 0, "{Host}")
		{
		}
	}
}
