using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of External Application entries (no port): opens them with <c>{Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler70 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler70()
			: base(ConnectionType.ExternalTool, "External Application", 0, "{Host}")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
