namespace Daldevel.Server.Models
{
	using System;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A roaming setting of the user, kept by the server.
	/// </summary>
	[Serializable]
	public class UserRoamingSettingModel
	{
		/// <summary>Gets or sets the data source the setting belongs to.</summary>
		public string CacheID { get; set; }

		/// <summary>Gets or sets the kind of setting.</summary>
		public UserRoamingSettingType SettingType { get; set; }

		/// <summary>Gets or sets the value.</summary>
		public string Setting { get; set; }
	}
}
