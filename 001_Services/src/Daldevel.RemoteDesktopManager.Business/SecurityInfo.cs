namespace Daldevel.RemoteDesktopManager.Business
{
	using System;

	/// <summary>
	/// Offline credentials kept for a data source: the user and the hash of the password.
	/// </summary>
	[Serializable]
	public class SecurityInfo
	{
		/// <summary>Gets or sets the hash of the offline password.</summary>
		public string OfflineHash { get; set; }

		/// <summary>Gets or sets the offline user name.</summary>
		public string OfflineUser { get; set; }
	}
}
