namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Credential entry a tool of an entry logs on with.
	/// </summary>
	public class ToolCredentials
	{
		/// <summary>
		/// Id of the credential entry.
		/// </summary>
		public string CredentialConnectionID { get; set; }
	}
}
