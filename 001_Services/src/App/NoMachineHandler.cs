using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Handler of NoMachine entries (port 4000): opens them with <c>nxplayer --session {Host}</c>.
	/// </summary>
	public sealed class NoMachineHandler : ConnectionHandler
	{
		/// <summary>
		/// Initializes the handler.
		/// </summary>
		public NoMachineHandler()
			: base(ConnectionType.NoMachineConnection, "NoMachine", 4000, "nxplayer --session {Host}")
		{
		}
	}
}
