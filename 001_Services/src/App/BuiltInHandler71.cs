using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of External Program entries (no port): opens them with <c>{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler71 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler71()
			: base(ConnectionType.External, "External Program", 0, "{Host}")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
