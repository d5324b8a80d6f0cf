using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Server data entry type.
	/// </summary>
	public sealed class ServerWithExternalCredentialConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ServerWithExternalCredentialConnectionTypeDescriptor()
			: base(DataEntryConnectionType.ServerWithExternalCredential, string.Empty, "Server")
		{
			AddField("Host", c => c.DataEntry.Host);
			AddField("Url", c => c.DataEntry.UrlMain);
		}
	}
}
