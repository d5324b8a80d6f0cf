namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.Utils;

	/// <summary>
	/// Subscription of a user to notifications of events.
	/// </summary>
	[Serializable]
	public class SubscriptionEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the user subscribed.</summary>
		public Guid UserID { get; set; }

		/// <summary>Gets or sets the kind of event.</summary>
		public EventSubscriptionType EventSubscriptionType { get; set; }

		/// <summary>Gets or sets the filter on the entries.</summary>
		public string Filter { get; set; }

		/// <summary>Gets or sets the entry or folder the filter designates.</summary>
		public Guid? FilterID { get; set; }

		/// <summary>Gets or sets a value indicating whether the subscription is active.</summary>
		public bool IsActive { get; set; }

		/// <summary>Gets or sets a value indicating whether additions are notified.</summary>
		public bool IsAdd { get; set; }

		/// <summary>Gets or sets a value indicating whether edits are notified.</summary>
		public bool IsEdit { get; set; }

		/// <summary>Gets or sets a value indicating whether deletions are notified.</summary>
		public bool IsDelete { get; set; }

		/// <summary>Gets or sets how the subscription is saved.</summary>
		public SaveMode SaveMode { get; set; }
	}
}
