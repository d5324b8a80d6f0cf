namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A past version of an entry.
	/// </summary>
	[Serializable]
	public class ConnectionHistoryEntity
	{
		/// <summary>Gets or sets the identifier of the version.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the entry.</summary>
		public Guid ConnectionID { get; set; }

		/// <summary>Gets or sets the kind of change.</summary>
		public int MessageType { get; set; }

		/// <summary>Gets or sets the user who made the change.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the operating system user.</summary>
		public string LoggedUserName { get; set; }

		/// <summary>Gets or sets the machine.</summary>
		public string MachineName { get; set; }

		/// <summary>Gets or sets when the change was made.</summary>
		public DateTime ModifiedDate { get; set; }

		/// <summary>Gets or sets the entry as it was (serialized).</summary>
		public string Data { get; set; }
	}
}
