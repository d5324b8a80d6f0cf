namespace App
{
	/// <summary>
	/// The security provider a server is set up with, and the passphrase it unlocks it with.
	/// </summary>
	public class ServerSecurityProviderConfiguration
	{
		/// <summary>Gets or sets the name of the security provider.</summary>
		public string SecurityProviderName { get; set; }

		/// <summary>Gets or sets the passphrase, or null when the server has none.</summary>
		public string Passphrase { get; set; }
	}
}
