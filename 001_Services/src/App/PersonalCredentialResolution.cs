using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Credentials taken from the user's own entry in the private vault.
	/// </summary>
	public class PersonalCredentialResolution : CredentialResolution
	{
		/// <summary>
		/// Initializes the resolution.
		/// </summary>
		public PersonalCredentialResolution(CredentialsConnection credentials)
			: base(credentials)
		{
		}

		/// <summary>
		/// Gets whether the user must be asked: when the private vault has no entry for the user, or it asks.
		/// </summary>
		public override bool RequiresPrompt(Connection connection)
		{
			if (connection == null || string.IsNullOrEmpty(connection.PersonalConnectionID))
			{
				return true;
			}
			Connection personal = ConnectionRegistry.FindConnectionById(connection.PersonalConnectionID);
			if (personal == null)
			{
				return true;
			}
			UserName = ConnectionHandlerRegistry.GetUserName(personal, true);
			Domain = ConnectionHandlerRegistry.GetDomain(personal, true);
			ResolvedPassword = ConnectionHandlerRegistry.GetPassword(personal, true);
			return ConnectionHandlerRegistry.IsPromptRequired(personal);
		}
	}
}
