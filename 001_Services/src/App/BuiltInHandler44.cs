using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of NoMachine entries (port 4000): opens them with <c>nxplayer --session {Host}</c>.
	/// </summary>
	public sealed class BuiltInHandler44 : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public BuiltInHandler44()
			: base(ConnectionType.NoMachineConnection, "NoMachine", 4000, "nxplayer --session {Host}")
		{
		}
	}
}
