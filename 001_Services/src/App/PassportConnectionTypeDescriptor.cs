using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Passport data entry type.
	/// </summary>
	public sealed class PassportConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public PassportConnectionTypeDescriptor()
			: base(DataEntryConnectionType.Passport, string.Empty, "Passport")
		{
			AddField("Holder", c => c.HostUserName);
		}
	}
}
