namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// Data a user logs on with: password hash, salt and format.
	/// </summary>
	[Serializable]
	public class UserLoginData
	{
		/// <summary>Gets or sets the user.</summary>
		public Guid UserID { get; set; }

		/// <summary>Gets or sets the hash of the password.</summary>
		public string PasswordHash { get; set; }

		/// <summary>Gets or sets the salt of the hash.</summary>
		public string Salt { get; set; }

		/// <summary>Gets or sets the kind of account.</summary>
		public ServerUserType ServerUserType { get; set; }

		/// <summary>Gets or sets the format of the hash.</summary>
		public UserEntityPasswordFormat PasswordFormat { get; set; }
	}
}
