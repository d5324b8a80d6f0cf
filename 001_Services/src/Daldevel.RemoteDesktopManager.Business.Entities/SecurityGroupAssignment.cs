namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Whether a user belongs to a security group.
	/// </summary>
	[Serializable]
	public class SecurityGroupAssignment
	{
		/// <summary>Gets or sets the security group.</summary>
		public Guid SecurityGroupID { get; set; }

		/// <summary>Gets or sets the user.</summary>
		public Guid UserID { get; set; }

		/// <summary>Gets or sets a value indicating whether the user belongs to the group.</summary>
		public bool IsAssigned { get; set; }
	}
}
