using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Settings of the conversion of entries to terminal entries.
	/// </summary>
	public class DaldevelTerminalBatchContext : BatchActionContext
	{
		/// <summary>
		/// Kind of the terminal entries made.
		/// </summary>
		public BatchActionDaldevelTerminalConnectionType ConnectionType { get; set; }
	}
}
