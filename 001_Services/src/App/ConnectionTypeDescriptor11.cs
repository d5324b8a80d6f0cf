using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Contact Information data entry type.
	/// </summary>
	public sealed class ConnectionTypeDescriptor11 : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionTypeDescriptor11()
			: base(DataEntryConnectionType.Contact, string.Empty, "Contact Information")
		{
			AddField("Employee", c => c.DataEntry.Employee);
		}
	}
}
