using System;

namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
	/// <summary>
	/// Credentials sent to OpenVPN through its management interface.
	/// </summary>
	public class OpenVPNCredentialsParameters
	{
		/// <summary>
		/// Kind of credentials asked for.
		/// </summary>
		public OpenVPNCredentialTypes Type { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Password (or key pass phrase).
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Seconds to wait for OpenVPN to ask for them.
		/// </summary>
		public int Timeout { get; set; }
	}
}
