namespace OnePassword
{
	/// <summary>
	/// A vault of a 1Password web account, with its items.
	/// </summary>
	public sealed class Vault
	{
		/// <summary>Gets or sets the vault id.</summary>
		public string Id { get; set; }

		/// <summary>Gets or sets the vault name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the items.</summary>
		public KeychainItem[] Items { get; set; }
	}
}
