using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Contact Information data entry type.
	/// </summary>
	public sealed class ContactInformationConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContactInformationConnectionTypeDescriptor()
			: base(DataEntryConnectionType.Contact, string.Empty, "Contact Information")
		{
			AddField("Employee", c => c.DataEntry.Employee);
		}
	}
}
