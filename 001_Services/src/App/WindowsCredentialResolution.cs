using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The credentials of the user logged on to this machine; the password is never known nor asked.
	/// </summary>
	public class WindowsCredentialResolution : CredentialResolution
	{
		/// <summary>
		/// Initializes the resolution.
		/// </summary>
		public WindowsCredentialResolution(CredentialsConnection credentials)
			: base(credentials)
		{
			UserName = Environment.UserName;
			Domain = Environment.UserDomainName;
			ResolvedPassword = null;
		}

		/// <summary>Gets whether the user must be asked: never.</summary>
		public override bool RequiresPrompt(Connection connection)
		{
			return false;
		}
	}
}
