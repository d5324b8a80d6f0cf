using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Credentials taken from the entry's own defaults (its host user name, domain and password).
	/// </summary>
	public class DefaultSettingsCredentialResolution : CredentialResolution
	{
		/// <summary>
		/// Initializes the resolution.
		/// </summary>
		public DefaultSettingsCredentialResolution(CredentialsConnection credentials)
			: base(credentials)
		{
		}

		/// <summary>
		/// Gets whether the user must be asked: when the entry has no user name.
		/// </summary>
		public override bool RequiresPrompt(Connection connection)
		{
			if (connection == null)
			{
				return true;
			}
			UserName = connection.HostUserName;
			Domain = connection.HostDomain;
			ResolvedPassword = connection.HostPassword;
			return string.IsNullOrEmpty(UserName);
		}
	}
}
