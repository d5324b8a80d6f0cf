using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Credit Card data entry type.
	/// </summary>
	public sealed class CreditCardConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public CreditCardConnectionTypeDescriptor()
			: base(DataEntryConnectionType.CreditCard, string.Empty, "Credit Card")
		{
			AddField("Card Holder", c => c.HostUserName);
		}
	}
}
