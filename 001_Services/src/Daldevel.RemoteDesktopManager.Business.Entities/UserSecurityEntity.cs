namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using System.Data;
	using System.IO;
	using System.Security.Cryptography;
	using System.Text;
	using App;

	/// <summary>
	/// Security part of a user: login, type, rights and the custom security settings.
	/// </summary>
	[Serializable]
	public class UserSecurityEntity
	{
		/// <summary>
		/// Salt of the key that protects the custom security.
		/// </summary>
		private static readonly byte[] ProtectionSalt = Encoding.UTF8.GetBytes("UserSecurity.CustomSecurity");

		/// <summary>
		/// Initializes a new instance of the <see cref="UserSecurityEntity"/> class.
		/// </summary>
		public UserSecurityEntity()
		{
			this.ID = Guid.NewGuid();
			this.IsEnabled = true;
			this.HasAccessRDM = true;
			this.UPN = string.Empty;
			this.ServerUserType = ServerUserType.Database;
			this.UserType = ServerUserType.Database;
		}

		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the login name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the login e-mail.</summary>
		public string LoginEmail { get; set; }

		/// <summary>Gets or sets the user principal name.</summary>
		public string UPN { get; set; }

		/// <summary>Gets or sets a value indicating whether the user is an administrator.</summary>
		public bool IsAdministrator { get; set; }

		/// <summary>Gets or sets a value indicating whether the user is enabled.</summary>
		public bool IsEnabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may add entries.</summary>
		public bool CanAdd { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may delete entries.</summary>
		public bool CanDelete { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may edit entries.</summary>
		public bool CanEdit { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the desktop application.</summary>
		public bool HasAccessRDM { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the password vault manager.</summary>
		public bool HasAccessPVM { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the web interface.</summary>
		public bool HasAccessWeb { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the web login.</summary>
		public bool HasAccessWebLogin { get; set; }

		/// <summary>Gets or sets a value indicating whether the user may use the launcher.</summary>
		public bool HasAccessLauncher { get; set; }

		/// <summary>Gets or sets the kind of account on the server.</summary>
		public ServerUserType ServerUserType { get; set; }

		/// <summary>Gets the kind of account on the server, as text.</summary>
		public string ServerUserTypeString
		{
			get
			{
				return this.ServerUserType.ToString();
			}
		}

		/// <summary>Gets or sets a value indicating whether the server user type was guessed.</summary>
		public bool IsServerUserTypeAssumed { get; set; }

		/// <summary>Gets or sets the user type.</summary>
		public ServerUserType UserType { get; set; }

		/// <summary>Gets or sets the authentication type, when known.</summary>
		public ServerUserType? AuthenticationType { get; set; }

		/// <summary>Gets or sets the repositories the user may access (serialized identifiers).</summary>
		public string Repositories { get; set; }

		/// <summary>Gets or sets the licence type of the user.</summary>
		public UserLicenseType UserLicenceType { get; set; }

		/// <summary>Gets or sets the custom security (XML).</summary>
		public string CustomSecurity { get; set; }

		/// <summary>Gets or sets whether the SQL login is deleted along with the user.</summary>
		public DefaultBoolean DeleteSQLLogin { get; set; }

		/// <summary>
		/// Protects (encrypts) the custom security of a user with a key derived from the user identifier.
		/// </summary>
		/// <param name="key">The user identifier.</param>
		/// <param name="customSecurity">The custom security (XML).</param>
		/// <returns>The protected value (base 64), or null when there is nothing to protect.</returns>
		public static string ProtectCustomSecurity(string key, string customSecurity)
		{
			if (customSecurity == null)
			{
				return null;
			}

			using (var aes = Aes.Create())
			using (var derive = new Rfc2898DeriveBytes(key ?? string.Empty, ProtectionSalt, 10000))
			{
				aes.Key = derive.GetBytes(32);
				aes.GenerateIV();
				using (var output = new MemoryStream())
				{
					output.Write(aes.IV, 0, aes.IV.Length);
					using (var crypto = new CryptoStream(output, aes.CreateEncryptor(), CryptoStreamMode.Write))
					{
						byte[] data = Encoding.UTF8.GetBytes(customSecurity);
						crypto.Write(data, 0, data.Length);
						crypto.FlushFinalBlock();
					}

					return Convert.ToBase64String(output.ToArray());
				}
			}
		}

		/// <summary>
		/// Reverses <see cref="ProtectCustomSecurity"/>.
		/// </summary>
		/// <param name="key">The user identifier.</param>
		/// <param name="protectedValue">The protected value.</param>
		/// <returns>The custom security (XML), or null when the value can't be read with this key.</returns>
		internal static string UnprotectCustomSecurity(string key, string protectedValue)
		{
			if (string.IsNullOrEmpty(protectedValue))
			{
				return null;
			}

			try
			{
				byte[] data = Convert.FromBase64String(protectedValue);
				using (var aes = Aes.Create())
				using (var derive = new Rfc2898DeriveBytes(key ?? string.Empty, ProtectionSalt, 10000))
				{
					aes.Key = derive.GetBytes(32);
					byte[] iv = new byte[aes.BlockSize / 8];
					if (data.Length < iv.Length)
					{
						return null;
					}

					Buffer.BlockCopy(data, 0, iv, 0, iv.Length);
					aes.IV = iv;
					using (var input = new MemoryStream(data, iv.Length, data.Length - iv.Length))
					using (var crypto = new CryptoStream(input, aes.CreateDecryptor(), CryptoStreamMode.Read))
					using (var reader = new StreamReader(crypto, Encoding.UTF8))
					{
						return reader.ReadToEnd();
					}
				}
			}
			catch (FormatException)
			{
				return null;
			}
			catch (CryptographicException)
			{
				return null;
			}
		}

		/// <summary>
		/// Builds the security part of a user from a data row.
		/// </summary>
		/// <param name="row">The row.</param>
		/// <returns>The security.</returns>
		public static UserSecurityEntity ToEntity(DataRow row)
		{
			var entity = new UserSecurityEntity();
			if (row == null)
			{
				return entity;
			}

			entity.ID = EntityReader.ToGuid(EntityReader.GetValue(row, "ID"));
			entity.Name = EntityReader.ToString(EntityReader.GetValue(row, "Name"));
			entity.LoginEmail = EntityReader.ToString(EntityReader.GetValue(row, "LoginEmail"));
			entity.UPN = EntityReader.ToString(EntityReader.GetValue(row, "UPN")) ?? string.Empty;
			entity.IsAdministrator = EntityReader.ToBoolean(EntityReader.GetValue(row, "IsAdministrator") ?? EntityReader.GetValue(row, "IsAdmin"));
			entity.IsEnabled = EntityReader.ToBoolean(EntityReader.GetValue(row, "IsEnabled"), true);
			entity.CanAdd = EntityReader.ToBoolean(EntityReader.GetValue(row, "CanAdd"));
			entity.CanDelete = EntityReader.ToBoolean(EntityReader.GetValue(row, "CanDelete"));
			entity.CanEdit = EntityReader.ToBoolean(EntityReader.GetValue(row, "CanEdit"));
			entity.HasAccessRDM = EntityReader.ToBoolean(EntityReader.GetValue(row, "HasAccessRDM"), true);
			entity.HasAccessPVM = EntityReader.ToBoolean(EntityReader.GetValue(row, "HasAccessPVM"));
			entity.HasAccessWeb = EntityReader.ToBoolean(EntityReader.GetValue(row, "HasAccessWeb"));
			entity.HasAccessWebLogin = EntityReader.ToBoolean(EntityReader.GetValue(row, "HasAccessWebLogin"));
			entity.HasAccessLauncher = EntityReader.ToBoolean(EntityReader.GetValue(row, "HasAccessLauncher"));
			entity.UserType = EntityReader.ToEnum(EntityReader.GetValue(row, "UserType"), ServerUserType.Database);

			object serverUserType = EntityReader.GetValue(row, "ServerUserType") ?? EntityReader.GetValue(row, "SvrUserType");
			entity.ServerUserType = EntityReader.ToEnum(serverUserType, ServerUserType.Database);
			entity.IsServerUserTypeAssumed = serverUserType == null;
			if (serverUserType != null)
			{
				entity.AuthenticationType = entity.ServerUserType;
			}

			entity.Repositories = EntityReader.ToString(EntityReader.GetValue(row, "Repositories"));
			entity.UserLicenceType = EntityReader.ToEnum(EntityReader.GetValue(row, "UserLicenceType"), UserLicenseType.Default);

			string customSecurity = EntityReader.ToString(EntityReader.GetValue(row, "CustomSecurity"));
			if (string.IsNullOrEmpty(customSecurity))
			{
				customSecurity = UnprotectCustomSecurity(entity.ID.ToString(), EntityReader.ToString(EntityReader.GetValue(row, "ProtectCustomSecurity")));
			}

			entity.CustomSecurity = customSecurity;
			return entity;
		}

		/// <summary>
		/// Gets the custom security, protected with the user identifier, as stored in the database.
		/// </summary>
		/// <returns>The protected custom security.</returns>
		public string GetProtectCustomSecurity()
		{
			return ProtectCustomSecurity(this.ID.ToString(), this.CustomSecurity);
		}

		/// <summary>
		/// Gets the custom security as an object.
		/// </summary>
		/// <returns>The custom security, or null when none is set.</returns>
		public Daldevel.RemoteDesktopManager.Business.CustomSecurity GetCustomSecurityObject()
		{
			return Daldevel.RemoteDesktopManager.Business.CustomSecurity.FromXml(this.CustomSecurity);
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
