using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of Warrior Framework entries (no port): opens them with <c>warrior {Host}</c>.
	/// </summary>
	public sealed class WarriorFrameworkHandler : NoCredentialConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public WarriorFrameworkHandler()
			: base(ConnectionType.WarriorFramework, "Warrior Framework", 0, "warrior {Host}")
		{
		}
	}
}
