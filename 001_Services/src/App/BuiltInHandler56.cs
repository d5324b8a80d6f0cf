using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Script entries (no port): opens them with <c>sh {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler56 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler56()
			: base(ConnectionType.Script, "Script", 0, "sh {Host}")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
