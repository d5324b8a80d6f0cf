using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// What quick connect is asked to open.
	/// </summary>
	public class QuickConnectOptions
	{
		/// <summary>
		/// Id of the template (kind) the entry is made from.
		/// </summary>
		public string QuickConnectType { get; set; }

		/// <summary>
		/// Entry to open, when already made.
		/// </summary>
		public Connection Connection { get; set; }

		/// <summary>
		/// How the entry is opened.
		/// </summary>
		public OpenConnectionMode ConnectionMode { get; set; }

		/// <summary>
		/// Title of the tab.
		/// </summary>
		public string TabTitle { get; set; }

		/// <summary>
		/// Host.
		/// </summary>
		public string HostName { get; set; }

		/// <summary>
		/// Port.
		/// </summary>
		public int Port { get; set; }

		/// <summary>
		/// User name.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Domain.
		/// </summary>
		public string Domain { get; set; }

		/// <summary>
		/// Password.
		/// </summary>
		public System.Security.SecureString Password { get; set; }

		/// <summary>
		/// Id of the credential entry used.
		/// </summary>
		public string CredentialID { get; set; }

		/// <summary>
		/// Value given to a dynamic credential.
		/// </summary>
		public string DynamicCredentialID { get; set; }

		/// <summary>
		/// Remote desktop gateway.
		/// </summary>
		public string RDGateway { get; set; }
	}
}
