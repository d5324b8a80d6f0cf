using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Bank Information data entry type.
	/// </summary>
	public sealed class ConnectionTypeDescriptor3 : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionTypeDescriptor3()
			: base(DataEntryConnectionType.BankInformation, string.Empty, "Bank Information")
		{
			AddField("Host", c => c.DataEntry.Host);
			AddField("Employee", c => c.DataEntry.Employee);
		}
	}
}
