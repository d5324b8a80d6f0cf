using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Email Account data entry type.
	/// </summary>
	public sealed class EmailAccountConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public EmailAccountConnectionTypeDescriptor()
			: base(DataEntryConnectionType.EmailAccount, string.Empty, "Email Account")
		{
			AddField("Email", c => c.HostUserName);
			AddField("Server", c => c.DataEntry.Host);
		}
	}
}
