using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Passport data entry type.
	/// </summary>
	public sealed class ConnectionTypeDescriptor8 : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionTypeDescriptor8()
			: base(DataEntryConnectionType.Passport, string.Empty, "Passport")
		{
			AddField("Holder", c => c.HostUserName);
		}
	}
}
