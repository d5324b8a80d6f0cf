using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// A kind of folder (plain folder, database, tabbed, virtualization host ...).
	/// </summary>
	public class GroupConnectionTypeDescriptor : ApplicationGroup
	{
		/// <summary>
		/// Initializes a descriptor for a folder kind and sub type.
		/// </summary>
		public GroupConnectionTypeDescriptor(GroupConnectionType type, string subType, string name)
			: base(type, subType, name)
		{
			Type = type;
		}

		/// <summary>Gets the folder kind.</summary>
		public GroupConnectionType Type { get; private set; }

		/// <summary>Gets the folder kind.</summary>
		public new GroupConnectionType Kind
		{
			get { return Type; }
		}

		/// <summary>Gets the folder kind (the key of the kind's images).</summary>
		public GroupConnectionType ConnectionType
		{
			get { return Type; }
		}

		/// <summary>Gets the sub type served (empty for the plain kind).</summary>
		public string ConnectionSubType
		{
			get { return SubTypeValue; }
		}

		/// <summary>Gets the image key of the large image.</summary>
		protected override ImageKey LargeImageKey
		{
			get { return Type == GroupConnectionType.Normal ? ImageKey.GroupLarge : ImageKey.GroupFolderLarge; }
		}

		/// <summary>Gets the image key of the small image.</summary>
		protected override ImageKey SmallImageKey
		{
			get { return Type == GroupConnectionType.Normal ? ImageKey.GroupSmall : ImageKey.GroupFolderSmall; }
		}
	}
}
