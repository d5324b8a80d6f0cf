namespace Daldevel.RemoteDesktopManager
{
	using System;

	/// <summary>
	/// Parts of a role to save.
	/// </summary>
	[Flags]
	public enum SaveRoleElement
	{
		/// <summary>None.</summary>
		None = 0,

		/// <summary>The role record only.</summary>
		RoleOnly = 1,

		/// <summary>The role's permissions and members.</summary>
		SaveRoleAndAllPermissions = 2,

		/// <summary>Everything.</summary>
		All = 3
	}
}
