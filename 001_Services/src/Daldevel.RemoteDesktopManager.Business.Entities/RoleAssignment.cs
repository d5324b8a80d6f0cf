namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Whether a user holds a role.
	/// </summary>
	[Serializable]
	public class RoleAssignment
	{
		/// <summary>Gets or sets the role.</summary>
		public Guid RoleID { get; set; }

		/// <summary>Gets or sets the user.</summary>
		public Guid UserID { get; set; }

		/// <summary>Gets or sets a value indicating whether the user holds the role.</summary>
		public bool IsAssigned { get; set; }
	}
}
