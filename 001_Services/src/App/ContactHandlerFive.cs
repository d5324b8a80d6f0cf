using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Remote Desktop Manager contact source.
	/// </summary>
	public sealed class ContactHandlerFive : ContactConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContactHandlerFive()
			: base(ContactConnectionType.RemoteDesktopManager, string.Empty, "Remote Desktop Manager")
		{
		}
	}
}
