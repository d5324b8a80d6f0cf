using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Credentials taken from the nearest folder above the entry that holds credentials.
	/// </summary>
	public class InheritedCredentialResolution : CredentialResolution
	{
		/// <summary>
		/// Initializes the resolution.
		/// </summary>
		public InheritedCredentialResolution(CredentialsConnection credentials)
			: base(credentials)
		{
		}

		/// <summary>
		/// Gets whether the user must be asked: when no folder above gives credentials, or the one that does
		/// asks for them.
		/// </summary>
		public override bool RequiresPrompt(Connection connection)
		{
			foreach (Connection parent in ConnectionTracker.GetParents(connection, true, false))
			{
				if (!string.IsNullOrEmpty(parent.HostUserName) || !string.IsNullOrEmpty(parent.CredentialConnectionID))
				{
					UserName = parent.HostUserName;
					Domain = parent.HostDomain;
					ResolvedPassword = parent.HostPassword;
					return ConnectionHandlerRegistry.IsPromptRequired(parent);
				}
			}
			return true;
		}
	}
}
