using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The Secure Note data entry type.
	/// </summary>
	public sealed class SecureNoteConnectionTypeDescriptor : DataEntryConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public SecureNoteConnectionTypeDescriptor()
			: base(DataEntryConnectionType.SecureNote, string.Empty, "Secure Note")
		{
		}
	}
}
