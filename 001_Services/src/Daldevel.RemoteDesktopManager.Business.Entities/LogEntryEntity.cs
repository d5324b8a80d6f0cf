namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A record of the connection log, as sent to the online service.
	/// </summary>
	[Serializable]
	public class LogEntryEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the entry.</summary>
		public Guid ConnectionID { get; set; }

		/// <summary>Gets or sets the name of the entry.</summary>
		public string ConnectionName { get; set; }

		/// <summary>Gets or sets the kind of entry.</summary>
		public string ConnectionTypeName { get; set; }

		/// <summary>Gets or sets the folder of the entry.</summary>
		public string GroupName { get; set; }

		/// <summary>Gets or sets the host.</summary>
		public string HostName { get; set; }

		/// <summary>Gets or sets the security group of the entry.</summary>
		public string SecurityGroup { get; set; }

		/// <summary>Gets or sets the user of the data source.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the machine.</summary>
		public string MachineName { get; set; }

		/// <summary>Gets or sets the message.</summary>
		public string Message { get; set; }

		/// <summary>Gets or sets the kind of record.</summary>
		public ConnectionLogMessage MessageType { get; set; }

		/// <summary>Gets or sets the comment of the user.</summary>
		public string Comment { get; set; }

		/// <summary>Gets or sets the answer to the prompt shown when the session opened.</summary>
		public string Prompt { get; set; }

		/// <summary>Gets or sets when the session started.</summary>
		public DateTime StartDateTime { get; set; }

		/// <summary>Gets or sets when the session ended.</summary>
		public DateTime? EndDateTime { get; set; }

		/// <summary>Gets or sets whether the close of the session is logged.</summary>
		public bool? SupportClose { get; set; }

		/// <summary>Gets or sets how the session closed.</summary>
		public int? CloseMode { get; set; }

		/// <summary>Gets or sets how the session was opened.</summary>
		public int? OpenMode { get; set; }

		/// <summary>Gets or sets whether the session was embedded.</summary>
		public bool? IsEmbedded { get; set; }
	}
}
