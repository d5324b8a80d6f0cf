namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// Result of the Duo prompt.
	/// </summary>
	[Serializable]
	public class DuoAuthenticationResult
	{
		/// <summary>Gets or sets a value indicating whether the user canceled.</summary>
		public bool Canceled { get; set; }

		/// <summary>Gets or sets the passcode entered.</summary>
		public string Passcode { get; set; }

		/// <summary>Gets or sets the answer of the server to the login made with the second factor.</summary>
		public RDMSLoginInfo LoginInfo { get; set; }
	}
}
