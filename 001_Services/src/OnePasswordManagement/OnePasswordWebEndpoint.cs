namespace OnePasswordManagement
{
	/// <summary>
	/// The 1Password web region of an account.
	/// </summary>
	public enum OnePasswordWebEndpoint
	{
		/// <summary>Not known (the United States one is used).</summary>
		Unknown = 0,

		/// <summary>United States.</summary>
		Usa = 1,

		/// <summary>Canada.</summary>
		Canada = 2,

		/// <summary>Europe.</summary>
		Europe = 3
	}
}
