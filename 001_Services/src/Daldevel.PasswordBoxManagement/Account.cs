namespace Daldevel.PasswordBoxManagement
{
	/// <summary>
	/// An item (asset) of a PasswordBox vault: a site with its login and password.
	/// </summary>
	public class Account
	{
		/// <summary>Gets or sets the item's id.</summary>
		public string Id { get; set; }

		/// <summary>Gets or sets the item's name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the address of the site.</summary>
		public string Url { get; set; }

		/// <summary>Gets or sets the login.</summary>
		public string Login { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }
	}
}
