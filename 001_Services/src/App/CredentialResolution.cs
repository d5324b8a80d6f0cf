using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The credentials an entry resolves to: user name, domain and password, and whether the user must still
	/// be asked for them. The base resolution takes the credentials stored in the entry.
	/// </summary>
	public class CredentialResolution
	{
		/// <summary>
		/// Initializes a resolution of stored credentials.
		/// </summary>
		public CredentialResolution(CredentialsConnection credentials)
		{
			Credentials = credentials ?? new CredentialsConnection();
			UserName = Credentials.UserName;
			Domain = Credentials.Domain;
			ResolvedPassword = Credentials.Password;
		}

		/// <summary>Gets the credentials the resolution started from.</summary>
		protected CredentialsConnection Credentials { get; private set; }

		/// <summary>Gets or sets the resolved user name.</summary>
		public string UserName { get; protected set; }

		/// <summary>Gets or sets the resolved domain.</summary>
		public string Domain { get; protected set; }

		/// <summary>Gets or sets the resolved password.</summary>
		public string ResolvedPassword { get; protected set; }

		/// <summary>
		/// Gets whether the user must be asked for the credentials of an entry: when the entry says so, or
		/// when no password could be resolved for a user name.
		/// </summary>
		public virtual bool RequiresPrompt(Connection connection)
		{
			if (Credentials.PromptForCredential || Credentials.PromptForPassword)
			{
				return true;
			}
			return !string.IsNullOrEmpty(UserName) && string.IsNullOrEmpty(ResolvedPassword);
		}
	}
}
