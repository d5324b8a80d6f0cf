namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// Second factor of the user, as the server sends it at login.
	/// </summary>
	[Serializable]
	public class TwoFactorEntity
	{
		/// <summary>Gets or sets the kind of second factor.</summary>
		public TwoFactorAuthenticationType TwoFactorAuthenticationType { get; set; }

		/// <summary>Gets or sets the user name of the second factor.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the e-mail the codes are sent to.</summary>
		public string Email { get; set; }

		/// <summary>Gets or sets the phone the codes are sent to.</summary>
		public string Phone { get; set; }

		/// <summary>Gets or sets the shared key.</summary>
		public string SecretKey { get; set; }

		/// <summary>Gets or sets the Duo devices of the user.</summary>
		public DuoDevice[] DuoDevices { get; set; }
	}
}
