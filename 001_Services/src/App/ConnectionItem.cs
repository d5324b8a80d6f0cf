using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// A notification about one entry: which entry, which check raised it, and where the entry is saved.
	/// </summary>
	public class ConnectionItem
	{
		/// <summary>
		/// Initializes a notification.
		/// </summary>
		public ConnectionItem(Guid connectionID, string descriptorID, string message)
		{
			ConnectionID = connectionID;
			DescriptorID = descriptorID;
			Message = message;
			SourceDestination = ConnectionDataSourceDestination.Auto;
		}

		/// <summary>Gets the identifier of the entry.</summary>
		public Guid ConnectionID { get; private set; }

		/// <summary>Gets the identifier of the check that raised the notification.</summary>
		public string DescriptorID { get; private set; }

		/// <summary>Gets the text of the notification.</summary>
		public string Message { get; private set; }

		/// <summary>Gets or sets where the entry is saved once fixed.</summary>
		public ConnectionDataSourceDestination SourceDestination { get; set; }
	}
}
