namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// Rights on entries granted by security roles.
	/// </summary>
	[Flags]
	public enum SecurityRoleRight
	{
		/// <summary>No right.</summary>
		None = 0,

		/// <summary>Read private attachment.</summary>
		ReadPrivateAttachment = 1,

		/// <summary>Delete private attachment.</summary>
		DeletePrivateAttachment = 2
	}
}
