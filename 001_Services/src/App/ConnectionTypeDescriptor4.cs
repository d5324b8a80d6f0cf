using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Credit Card data entry type.
	/// </summary>
	public sealed class ConnectionTypeDescriptor4 : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionTypeDescriptor4()
			: base(DataEntryConnectionType.CreditCard, string.Empty, "Credit Card")
		{
			AddField("Card Holder", c => c.HostUserName);
		}
	}
}
