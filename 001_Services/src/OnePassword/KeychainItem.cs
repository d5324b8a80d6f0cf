namespace OnePassword
{
	/// <summary>
	/// An item of a 1Password vault, decrypted: its title, address, user name and password.
	/// </summary>
	public sealed class KeychainItem
	{
		/// <summary>Gets or sets the item id.</summary>
		public string Uuid { get; set; }

		/// <summary>Gets or sets the title.</summary>
		public string Title { get; set; }

		/// <summary>Gets or sets the address.</summary>
		public string Url { get; set; }

		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }
	}
}
