using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Console Script entries (no port): opens them with <c>sh -c {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler55 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler55()
			: base(ConnectionType.ConsoleScriptConnection, "Console Script", 0, "sh -c {Host}")
		{
		}

		/// <summary>Gets whether the type uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return false; }
		}
	}
}
