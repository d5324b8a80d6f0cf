using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Invoice data entry type.
	/// </summary>
	public sealed class InvoiceConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public InvoiceConnectionTypeDescriptor()
			: base(DataEntryConnectionType.Invoice, string.Empty, "Invoice")
		{
			AddField("Url", c => c.DataEntry.Url);
		}
	}
}
