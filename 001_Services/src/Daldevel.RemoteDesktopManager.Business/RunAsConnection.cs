using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Run as settings of an entry.
	/// </summary>
	[Serializable]
	public class RunAsConnection
	{
		/// <summary>
		/// Id of the credential entry the program runs as.
		/// </summary>
		public string CredentialConnectionID { get; set; }
	}
}
