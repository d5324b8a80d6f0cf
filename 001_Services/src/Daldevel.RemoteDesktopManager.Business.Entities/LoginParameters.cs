using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// Parameters of a login to a server data source.
	/// </summary>
	[Serializable]
	public class LoginParameters
	{
		/// <summary>
		/// Version of the application.
		/// </summary>
		public string Version { get; set; }

		/// <summary>
		/// Client application.
		/// </summary>
		public string Client { get; set; }

		/// <summary>
		/// System the application runs on.
		/// </summary>
		public string Platform { get; set; }

		/// <summary>
		/// Password of the user.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Code of the second factor.
		/// </summary>
		public string TwoFactorID { get; set; }

		/// <summary>
		/// Second factor settings (serialized).
		/// </summary>
		public string Twofactor { get; set; }

		/// <summary>
		/// Repository to open.
		/// </summary>
		public string RepositoryID { get; set; }

		/// <summary>
		/// Logs in with the system account.
		/// </summary>
		public bool UseWindowsAuthentication { get; set; }

		/// <summary>
		/// Logs in with Azure AD.
		/// </summary>
		public bool UseAzureADAuthentication { get; set; }

		/// <summary>
		/// Public address of the computer.
		/// </summary>
		public string PublicIPAddress { get; set; }

		/// <summary>
		/// Name of the computer.
		/// </summary>
		public string LocalMachineName { get; set; }

		/// <summary>
		/// Name of the system user.
		/// </summary>
		public string LocalUserName { get; set; }
	}
}
