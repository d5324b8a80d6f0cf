using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Warrior Framework entries (no port): opens them with <c>warrior {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler63 : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler63()
			: base(ConnectionType.WarriorFramework, "Warrior Framework", 0, "warrior {Host}")
		{
		}
	}
}
