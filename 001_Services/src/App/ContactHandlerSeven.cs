using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Network Path contact source.
	/// </summary>
	public sealed class ContactHandlerSeven : ContactConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContactHandlerSeven()
			: base(ContactConnectionType.NetworkPath, string.Empty, "Network Path")
		{
		}
	}
}
