using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The <see cref="ConnectionTypeFactory{TKey, THandler}"/> of the contact entry types, registered at the start.
	/// </summary>
	public sealed class ContactConnectionProvider : RegistryConnectionTypeFactory<ContactConnectionType, ContactConnectionTypeDescriptor>
	{
	}
}
