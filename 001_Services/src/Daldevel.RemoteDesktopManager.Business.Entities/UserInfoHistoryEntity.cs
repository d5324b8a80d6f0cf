namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A past version of a user.
	/// </summary>
	[Serializable]
	public class UserInfoHistoryEntity
	{
		/// <summary>Gets or sets the identifier of the version.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the user.</summary>
		public Guid UserID { get; set; }

		/// <summary>Gets or sets the login name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the full name.</summary>
		public string FullName { get; set; }

		/// <summary>Gets or sets a value indicating whether the user was an administrator.</summary>
		public bool IsAdministrator { get; set; }

		/// <summary>Gets or sets the date of the change.</summary>
		public DateTime ModifiedDate { get; set; }

		/// <summary>Gets or sets the user who made the change.</summary>
		public string ModifiedUserName { get; set; }

		/// <summary>Gets or sets the operating system user who made the change.</summary>
		public string ModifiedLoggedUserName { get; set; }
	}
}
