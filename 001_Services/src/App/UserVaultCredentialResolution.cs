using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Credentials taken from the user vault: the user's own credential entry the entry points to.
	/// </summary>
	public class UserVaultCredentialResolution : CredentialResolution
	{
		/// <summary>
		/// Initializes the resolution.
		/// </summary>
		/// <param name="credentials">The credentials of the entry.</param>
		public UserVaultCredentialResolution(CredentialsConnection credentials)
			: base(credentials)
		{
		}

		/// <summary>
		/// Gets whether the user must be asked: when the user vault holds no entry for the user, or that entry asks.
		/// </summary>
		/// <param name="connection">The entry.</param>
		/// <returns><c>true</c> when the user must be asked.</returns>
		public override bool RequiresPrompt(Connection connection)
		{
			if (connection == null || string.IsNullOrEmpty(connection.PersonalConnectionID))
			{
				return true;
			}

			Connection vaultEntry = ConnectionRegistry.FindConnectionById(connection.PersonalConnectionID);
			if (vaultEntry == null)
			{
				return true;
			}

			UserName = ConnectionHandlerRegistry.GetUserName(vaultEntry, true);
			Domain = ConnectionHandlerRegistry.GetDomain(vaultEntry, true);
			ResolvedPassword = ConnectionHandlerRegistry.GetPassword(vaultEntry, true);
			return ConnectionHandlerRegistry.IsPromptRequired(vaultEntry);
		}
	}
}
