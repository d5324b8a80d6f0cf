namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;
	using Daldevel.Server.Models;

	/// <summary>
	/// A device registered with Duo.
	/// </summary>
	[Serializable]
	public class DuoDevice
	{
		/// <summary>Gets or sets the identifier.</summary>
		public string DeviceID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the name shown.</summary>
		public string DisplayName { get; set; }

		/// <summary>Gets or sets the kind of device.</summary>
		public string Type { get; set; }

		/// <summary>Gets or sets the ways it can give the second factor.</summary>
		public DuoCapability[] Capabilities { get; set; }
	}
}
