using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Credential entry settings of an entry.
	/// </summary>
	[Serializable]
	public class CredentialsConnection
	{
		/// <summary>
		/// Kind of credential.
		/// </summary>
		public CredentialResolverConnectionType CredentialType { get; set; }

		/// <summary>
		/// Add-on id of the credential kind.
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Domain.
		/// </summary>
		public string Domain { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Connection string, as stored.
		/// </summary>
		public string ConnectionString { get; set; }

		/// <summary>
		/// Connection string, as typed.
		/// </summary>
		public string ClearTextConnectionString { get; set; }

		/// <summary>
		/// True when the credentials are asked for.
		/// </summary>
		public bool PromptForCredential { get; set; }

		/// <summary>
		/// True when the password is asked for.
		/// </summary>
		public bool PromptForPassword { get; set; }
	}
}
