using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Connection String data entry type.
	/// </summary>
	public sealed class ConnectionStringConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionStringConnectionTypeDescriptor()
			: base(DataEntryConnectionType.ConnectionString, string.Empty, "Connection String")
		{
			AddField("Server", c => c.DataEntry.Host);
		}
	}
}
