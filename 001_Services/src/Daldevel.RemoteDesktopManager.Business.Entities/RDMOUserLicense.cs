namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A licence of the online account assigned to users.
	/// </summary>
	[Serializable]
	public class RDMOUserLicense
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string LicenseName { get; set; }

		/// <summary>Gets or sets the serial.</summary>
		public string LicenseSerial { get; set; }

		/// <summary>Gets or sets the edition.</summary>
		public SubscriptionProductType LicenseType { get; set; }

		/// <summary>Gets or sets the expiration.</summary>
		public DateTime? LicenseExpiration { get; set; }
	}
}
