using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Connection String data entry type.
	/// </summary>
	public sealed class ConnectionTypeDescriptor10 : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionTypeDescriptor10()
			: base(DataEntryConnectionType.ConnectionString, string.Empty, "Connection String")
		{
			AddField("Server", c => c.DataEntry.Host);
		}
	}
}
