namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A data source of the online account.
	/// </summary>
	[Serializable]
	public class RDMODataSourceInfo
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }

		/// <summary>Gets or sets a value indicating whether it is enabled.</summary>
		public bool IsEnabled { get; set; }

		/// <summary>Gets or sets the subscription.</summary>
		public SubscriptionProductType SubscriptionType { get; set; }
	}
}
