using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Base of the contact and vault source types (KeePass, RoboForm, a file ...).
	/// </summary>
	public abstract class ContactConnectionTypeDescriptor : ApplicationGroup
	{
		/// <summary>
		/// Initializes a descriptor for a contact type and vault type.
		/// </summary>
		protected ContactConnectionTypeDescriptor(ContactConnectionType contactType, string vaultType, string name)
			: base(contactType, vaultType, name)
		{
			ContactType = contactType;
		}

		/// <summary>Gets the contact type.</summary>
		public ContactConnectionType ContactType { get; private set; }

		/// <summary>Gets the contact type (the key of the type's images).</summary>
		public ContactConnectionType ConnectionType
		{
			get { return ContactType; }
		}

		/// <summary>Gets the image key of the large image.</summary>
		protected override ImageKey LargeImageKey
		{
			get { return ImageKey.ContactDefaultLarge; }
		}

		/// <summary>Gets the image key of the small image.</summary>
		protected override ImageKey SmallImageKey
		{
			get { return ImageKey.ContactDefaultSmall; }
		}
	}
}
