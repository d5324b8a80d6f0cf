using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Base of the entries: the link between an entry and the storage (data source row) it was read from.
	/// </summary>
	[Serializable]
	public abstract class BaseConnection
	{
		/// <summary>
		/// Key of the storage the entry was read from (data source and row version); empty when the entry is new.
		/// </summary>
		[XmlIgnore]
		public string StorageKey { get; set; }

		/// <summary>
		/// Unlinks the entry from its storage, so that it is saved as a new row.
		/// </summary>
		public void UnSetStorage()
		{
			this.StorageKey = null;
		}
	}
}
