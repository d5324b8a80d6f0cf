using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Searchable summary of an entry, stored beside its (encrypted) data so that the entry can be listed and found
	/// without being decrypted.
	/// </summary>
	[Serializable]
	public class ConnectionMetaData
	{
		/// <summary>
		/// Name of the entry.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Folder of the entry.
		/// </summary>
		public string Group { get; set; }

		/// <summary>
		/// Kind of the entry.
		/// </summary>
		public ConnectionType ConnectionType { get; set; }

		/// <summary>
		/// Sub kind of the entry.
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// Host of the entry.
		/// </summary>
		public string Host { get; set; }

		/// <summary>
		/// Url of the entry.
		/// </summary>
		public string Url { get; set; }

		/// <summary>
		/// Description of the entry.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Keywords (tags) of the entry.
		/// </summary>
		public string Keywords { get; set; }

		/// <summary>
		/// Status of the entry.
		/// </summary>
		public string Status { get; set; }
	}
}
