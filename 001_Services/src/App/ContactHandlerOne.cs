using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The KeePass contact source.
	/// </summary>
	public sealed class ContactHandlerOne : ContactConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContactHandlerOne()
			: base(ContactConnectionType.KeePass, string.Empty, "KeePass")
		{
		}
	}
}
