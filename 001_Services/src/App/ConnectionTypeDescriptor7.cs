using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Secure Note data entry type.
	/// </summary>
	public sealed class ConnectionTypeDescriptor7 : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ConnectionTypeDescriptor7()
			: base(DataEntryConnectionType.SecureNote, string.Empty, "Secure Note")
		{
		}
	}
}
