using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Account data entry type.
	/// </summary>
	public sealed class UsernamePasswordConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public UsernamePasswordConnectionTypeDescriptor()
			: base(DataEntryConnectionType.UsernamePassword, string.Empty, "Account")
		{
			AddField("User Name", c => c.HostUserName);
			AddField("Domain", c => c.HostDomain);
			AddField("Url", c => c.DataEntry.Url);
		}
	}
}
