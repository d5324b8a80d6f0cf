using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Account data entry type.
	/// </summary>
	public sealed class ConnectionTypeDescriptor1 : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionTypeDescriptor1()
			: base(DataEntryConnectionType.UsernamePassword, string.Empty, "Account")
		{
			AddField("User Name", c => c.HostUserName);
			AddField("Domain", c => c.HostDomain);
			AddField("Url", c => c.DataEntry.Url);
		}
	}
}
