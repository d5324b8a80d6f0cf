using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The Clipboard contact source.
	/// </summary>
	public sealed class ContactHandlerThree : ContactConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContactHandlerThree()
			: base(ContactConnectionType.Clipboard, string.Empty, "Clipboard")
		{
		}
	}
}
