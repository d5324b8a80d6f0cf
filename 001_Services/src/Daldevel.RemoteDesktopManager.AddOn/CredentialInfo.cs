namespace Daldevel.RemoteDesktopManager.AddOn
{
	/// <summary>
	/// The user name, domain and password an entry resolves to for one of its credential destinations.
	/// </summary>
	public class CredentialInfo : global::RemoteDesktopManager.AddOn.CredentialInfo
	{
		/// <summary>Gets or sets the id of the credential entry they were taken from (null for the entry's own).</summary>
		public string CredentialConnectionID { get; set; }
	}
}
