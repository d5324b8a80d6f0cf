using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Settings of the conversion of terminal entries to PuTTY entries.
	/// </summary>
	public class PuttyRebexConnectionArgument : BatchActionContext
	{
		/// <summary>
		/// Protocol the PuTTY entries use.
		/// </summary>
		public BatchActionPuttyRebexConnectionType ConnectionType { get; set; }
	}
}
