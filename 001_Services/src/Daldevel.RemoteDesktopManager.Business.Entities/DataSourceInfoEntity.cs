using System;
using Daldevel.RemoteDesktopManager;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// Description of a server data source: subscription, limits and usage.
	/// </summary>
	[Serializable]
	public class DataSourceInfoEntity
	{
		/// <summary>
		/// Id of the data source.
		/// </summary>
		public Guid ID { get; set; }

		/// <summary>
		/// Name of the data source.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Description of the data source.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Whether the data source is enabled.
		/// </summary>
		public bool IsEnabled { get; set; }

		/// <summary>
		/// Whether entries may be shared.
		/// </summary>
		public bool AllowSharing { get; set; }

		/// <summary>
		/// Whether attachments are allowed.
		/// </summary>
		public bool AllowAttachments { get; set; }

		/// <summary>
		/// Whether sessions are logged.
		/// </summary>
		public bool AllowConnectionLogs { get; set; }

		/// <summary>
		/// Number of entries.
		/// </summary>
		public int ConnectionCount { get; set; }

		/// <summary>
		/// Maximum number of entries.
		/// </summary>
		public int MaxConnectionCount { get; set; }

		/// <summary>
		/// Number of users.
		/// </summary>
		public int UserCount { get; set; }

		/// <summary>
		/// Maximum number of users.
		/// </summary>
		public int MaxUserCount { get; set; }

		/// <summary>
		/// Size of the attachments (MB).
		/// </summary>
		public int AttachmentSize { get; set; }

		/// <summary>
		/// Maximum size of the attachments (MB).
		/// </summary>
		public int MaxAttachmentSize { get; set; }

		/// <summary>
		/// Subscription of the data source.
		/// </summary>
		public SubscriptionProductType SubscriptionType { get; set; }

		/// <summary>
		/// Whether the subscription is a trial.
		/// </summary>
		public bool IsTrial { get; set; }

		/// <summary>
		/// Licence serial.
		/// </summary>
		public string License { get; set; }

		/// <summary>
		/// End of the licence, null when it never ends.
		/// </summary>
		public DateTime? LicenseExpiration { get; set; }
	}
}
