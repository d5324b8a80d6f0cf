namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// Settings of the Duo integration of the server.
	/// </summary>
	[Serializable]
	public class DuoSettingsEntity
	{
		/// <summary>Gets or sets the integration key.</summary>
		public string IntegrationKey { get; set; }

		/// <summary>Gets or sets the secret key.</summary>
		public string SecretKey { get; set; }

		/// <summary>Gets or sets the API host.</summary>
		public string ApiHostname { get; set; }
	}
}
