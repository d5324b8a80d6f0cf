using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The File contact source.
	/// </summary>
	public sealed class ContactHandlerFour : ContactConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContactHandlerFour()
			: base(ContactConnectionType.File, string.Empty, "File")
		{
		}
	}
}
