namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A past version of a group.
	/// </summary>
	[Serializable]
	public class GroupInfoHistoryEntity
	{
		/// <summary>Gets or sets the identifier of the version.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the group.</summary>
		public Guid GroupID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }

		/// <summary>Gets or sets the date of the change.</summary>
		public DateTime ModifiedDate { get; set; }

		/// <summary>Gets or sets the user who made the change.</summary>
		public string ModifiedUserName { get; set; }

		/// <summary>Gets or sets the operating system user who made the change.</summary>
		public string ModifiedLoggedUserName { get; set; }
	}
}
