namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A role: stored like a user (account and security), its members are the users holding it.
	/// </summary>
	[Serializable]
	public class RoleEntity : UserEntity
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="RoleEntity"/> class, empty (for the serializers).
		/// </summary>
		public RoleEntity()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="RoleEntity"/> class.
		/// </summary>
		/// <param name="userAccount">The account.</param>
		/// <param name="userSecurity">The security.</param>
		/// <param name="userProfile">The profile.</param>
		public RoleEntity(UserAccountEntity userAccount, UserSecurityEntity userSecurity, UserProfileEntity userProfile)
			: base(userAccount, userSecurity, userProfile)
		{
		}
	}
}
