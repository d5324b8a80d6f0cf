namespace Daldevel.LastPassManagement
{
	/// <summary>
	/// An item of the vault, decrypted.
	/// </summary>
	public sealed class Account
	{
		/// <summary>Gets or sets the item id.</summary>
		public string Id { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the user name.</summary>
		public string Username { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }

		/// <summary>Gets or sets the address.</summary>
		public string Url { get; set; }

		/// <summary>Gets or sets the folder.</summary>
		public string Group { get; set; }
	}
}
