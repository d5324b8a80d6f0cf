namespace RemoteDesktopManager.AddOn
{
	/// <summary>
	/// The user name, domain and password of an entry.
	/// </summary>
	public class CredentialInfo
	{
		/// <summary>Gets or sets the user name.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the domain.</summary>
		public string Domain { get; set; }

		/// <summary>Gets or sets the password.</summary>
		public string Password { get; set; }
	}
}
