using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The RoboForm contact source.
	/// </summary>
	public sealed class ContactHandlerTwo : ContactConnectionTypeDescriptor
	{
		/// <summary>
		/// Initializes the descriptor.
		/// </summary>
		public ContactHandlerTwo()
			: base(ContactConnectionType.RoboForm, string.Empty, "RoboForm")
		{
		}
	}
}
