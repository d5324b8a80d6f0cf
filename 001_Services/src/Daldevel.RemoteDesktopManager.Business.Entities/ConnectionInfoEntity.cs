using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using App;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// An entry as the server and the cloud service exchange it: its identifier, type, folder and
	/// security group, its (encrypted) data, its summary and counters.
	/// </summary>
	[Serializable]
	public class ConnectionInfoEntity
	{
		/// <summary>Gets or sets the identifier of the entry.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the type of the entry.</summary>
		public ConnectionType ConnectionType { get; set; }

		/// <summary>Gets or sets the entry's serialized (encrypted) data.</summary>
		public string Data { get; set; }

		/// <summary>Gets or sets the main folder of the entry.</summary>
		public string GroupMain { get; set; }

		/// <summary>Gets or sets the summary of the entry (name, folder, type).</summary>
		public ConnectionMetaData MetaData { get; set; }

		/// <summary>Gets or sets the security group of the entry.</summary>
		public Guid SecurityGroup { get; set; }

		/// <summary>Gets or sets the repository of the entry.</summary>
		public Guid? RepositoryID { get; set; }

		/// <summary>Gets or sets what the cache must do with the entry.</summary>
		public IntelligentCacheAction IntelligentCacheAction { get; set; }

		/// <summary>Gets or sets the number of attachments.</summary>
		public int AttachmentCount { get; set; }

		/// <summary>Gets or sets the number of private attachments.</summary>
		public int AttachmentPrivateCount { get; set; }

		/// <summary>Gets or sets the number of handbook pages.</summary>
		public int HandbookCount { get; set; }

		/// <summary>Gets or sets the number of open to-do items.</summary>
		public int TodoOpenCount { get; set; }
	}
}
