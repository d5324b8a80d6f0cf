using System.Security;

using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// What the user gave when asked for credentials, or that the question was cancelled.
	/// </summary>
	public class CredentialResult
	{
		/// <summary>Gets or sets whether the question was cancelled.</summary>
		public bool Cancel { get; set; }

		/// <summary>Gets or sets the user name given.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the password given.</summary>
		public SecureString Password { get; set; }
	}
}
