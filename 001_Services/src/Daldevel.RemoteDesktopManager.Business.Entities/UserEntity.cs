namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A user of a data source: its account, security and profile.
	/// </summary>
	[Serializable]
	public class UserEntity : IUserSummary
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UserEntity"/> class, empty (for the serializers).
		/// </summary>
		public UserEntity()
			: this(null, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UserEntity"/> class.
		/// </summary>
		/// <param name="userAccount">The account.</param>
		/// <param name="userSecurity">The security.</param>
		/// <param name="userProfile">The profile.</param>
		public UserEntity(UserAccountEntity userAccount, UserSecurityEntity userSecurity, UserProfileEntity userProfile)
		{
			this.UserAccount = userAccount ?? new UserAccountEntity();
			this.UserSecurity = userSecurity ?? new UserSecurityEntity { ID = this.UserAccount.ID };
			this.UserProfile = userProfile ?? new UserProfileEntity { ID = this.UserSecurity.ID, UserID = this.UserSecurity.ID };
			this.Groups = new string[0];
		}

		/// <summary>
		/// Gets the identifier of the user.
		/// </summary>
		[System.Xml.Serialization.XmlIgnore]
		public Guid ID
		{
			get
			{
				return this.UserSecurity.ID;
			}
		}

		/// <summary>Gets or sets the account.</summary>
		public UserAccountEntity UserAccount { get; set; }

		/// <summary>Gets or sets the security.</summary>
		public UserSecurityEntity UserSecurity { get; set; }

		/// <summary>Gets or sets the profile.</summary>
		public UserProfileEntity UserProfile { get; set; }

		/// <summary>Gets or sets the identifiers of the groups (or roles) the user belongs to.</summary>
		public string[] Groups { get; set; }

		/// <summary>Gets or sets a value indicating whether saving the user sends an invitation by e-mail.</summary>
		[System.Xml.Serialization.XmlIgnore]
		public bool SendEmailInvite { get; set; }

		/// <inheritdoc />
		string IUserSummary.Name => this.UserSecurity.Name;

		/// <inheritdoc />
		string IUserSummary.FullName => this.UserAccount.FullName;

		/// <inheritdoc />
		string IUserSummary.Email => this.UserAccount.Email;

		/// <inheritdoc />
		bool IUserSummary.IsAdministrator => this.UserSecurity.IsAdministrator;

		/// <inheritdoc />
		bool IUserSummary.IsEnabled => this.UserSecurity.IsEnabled;

		/// <summary>
		/// Creates a new user whose account, security and profile share one new identifier.
		/// </summary>
		/// <returns>The user.</returns>
		public static UserEntity Create()
		{
			Guid id = Guid.NewGuid();
			return new UserEntity(
				new UserAccountEntity { ID = id },
				new UserSecurityEntity { ID = id },
				new UserProfileEntity { ID = id, UserID = id });
		}

		/// <summary>
		/// Copies the user: its account, security, profile and groups.
		/// </summary>
		/// <returns>The copy.</returns>
		public UserEntity Clone()
		{
			var copy = (UserEntity)this.MemberwiseClone();
			copy.UserAccount = (UserAccountEntity)this.UserAccount.CopyMembers();
			copy.UserSecurity = (UserSecurityEntity)this.UserSecurity.CopyMembers();
			copy.UserProfile = (UserProfileEntity)this.UserProfile.CopyMembers();
			copy.Groups = this.Groups == null ? null : (string[])this.Groups.Clone();
			return copy;
		}

		/// <summary>
		/// Gets the meta data stored with the account.
		/// </summary>
		/// <returns>The meta data.</returns>
		public MetaData GetMetaData()
		{
			return new MetaData
			{
				Name = this.UserSecurity.Name,
				FullName = this.UserAccount.FullName,
				Email = this.UserAccount.Email,
				FirstName = this.UserProfile.FirstName,
				LastName = this.UserProfile.LastName,
				CompanyName = this.UserProfile.CompanyName
			};
		}

		/// <summary>
		/// Meta data of a user account, stored as XML beside it.
		/// </summary>
		[Serializable]
		public class MetaData
		{
			/// <summary>Gets or sets the login name.</summary>
			public string Name { get; set; }

			/// <summary>Gets or sets the full name.</summary>
			public string FullName { get; set; }

			/// <summary>Gets or sets the e-mail.</summary>
			public string Email { get; set; }

			/// <summary>Gets or sets the first name.</summary>
			public string FirstName { get; set; }

			/// <summary>Gets or sets the last name.</summary>
			public string LastName { get; set; }

			/// <summary>Gets or sets the company name.</summary>
			public string CompanyName { get; set; }

			/// <summary>
			/// Serializes the meta data to XML.
			/// </summary>
			/// <returns>The XML.</returns>
			public string ToXml()
			{
				return EntityReader.ToXml(this);
			}
		}
	}
}
