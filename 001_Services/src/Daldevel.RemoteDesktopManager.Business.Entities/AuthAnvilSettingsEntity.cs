namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// Settings of the AuthAnvil integration of the server.
	/// </summary>
	[Serializable]
	public class AuthAnvilSettingsEntity
	{
		/// <summary>Gets or sets the address of the AuthAnvil server.</summary>
		public string ServerUrl { get; set; }

		/// <summary>Gets or sets the site.</summary>
		public int SiteID { get; set; }
	}
}
