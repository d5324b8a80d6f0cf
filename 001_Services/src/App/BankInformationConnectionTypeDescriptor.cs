using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Bank Information data entry type.
	/// </summary>
	public sealed class BankInformationConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public BankInformationConnectionTypeDescriptor()
			: base(DataEntryConnectionType.BankInformation, string.Empty, "Bank Information")
		{
			AddField("Host", c => c.DataEntry.Host);
			AddField("Employee", c => c.DataEntry.Employee);
		}
	}
}
