namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Data;

	/// <summary>
	/// Account part of a user: identity, e-mail and password settings.
	/// </summary>
	[Serializable]
	public class UserAccountEntity
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UserAccountEntity"/> class.
		/// </summary>
		public UserAccountEntity()
		{
			this.ID = Guid.NewGuid();
			this.IsChangePasswordAllowed = true;
		}

		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the full name.</summary>
		public string FullName { get; set; }

		/// <summary>Gets or sets the e-mail address.</summary>
		public string Email { get; set; }

		/// <summary>Gets or sets a value indicating whether the account is a template.</summary>
		public bool IsTemplate { get; set; }

		/// <summary>Gets or sets a value indicating whether the account owns the data source.</summary>
		public bool IsOwner { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may change the password.</summary>
		public bool IsChangePasswordAllowed { get; set; }

		/// <summary>Gets or sets a value indicating whether the password must be changed at the next logon.</summary>
		public bool UserMustChangePasswordAtNextLogon { get; set; }

		/// <summary>Gets or sets the serialized connection overrides of the user.</summary>
		public string ConnectionOverrides { get; set; }

		/// <summary>Gets or sets the format the password is stored in.</summary>
		public UserEntityPasswordFormat PasswordFormat { get; set; }

		/// <summary>
		/// Builds an account from a data row.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <returns>The account.</returns>
		public static UserAccountEntity ToEntity(DataRow row)
		{
			var entity = new UserAccountEntity();
			if (row == null)
			{
				return entity;
			}

			object id = EntityReader.GetValue(row, "UserAccountID") ?? EntityReader.GetValue(row, "ID");
			entity.ID = EntityReader.ToGuid(id);
			entity.FullName = EntityReader.ToString(EntityReader.GetValue(row, "FullName") ?? EntityReader.GetValue(row, "DisplayName"));
			entity.Email = EntityReader.ToString(EntityReader.GetValue(row, "Email"));
			entity.IsTemplate = EntityReader.ToBoolean(EntityReader.GetValue(row, "IsTemplate"));
			entity.IsOwner = EntityReader.ToBoolean(EntityReader.GetValue(row, "IsOwner"));
			entity.IsChangePasswordAllowed = EntityReader.ToBoolean(EntityReader.GetValue(row, "IsChangePasswordAllowed"), true);
			entity.UserMustChangePasswordAtNextLogon = EntityReader.ToBoolean(EntityReader.GetValue(row, "UserMustChangePasswordAtNextLogon"));
			entity.ConnectionOverrides = EntityReader.ToString(EntityReader.GetValue(row, "ConnectionOverrides"));
			entity.PasswordFormat = EntityReader.ToEnum(EntityReader.GetValue(row, "PasswordFormat"), UserEntityPasswordFormat.Sha1);
			return entity;
		}

		/// <summary>
		/// Copies the values of this part.
		/// </summary>
		/// <returns>The copy.</returns>
		internal object CopyMembers()
		{
			return this.MemberwiseClone();
		}
	}
}
