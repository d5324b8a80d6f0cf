namespace Daldevel.ZohoVaultManagement
{
	/// <summary>
	/// A secret of a Zoho Vault: its name and the user name and password it keeps.
	/// </summary>
	public class Account
	{
		/// <summary>Gets or sets the secret's id.</summary>
		public string Id { get; set; }

		/// <summary>Gets or sets the secret's name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }
	}
}
