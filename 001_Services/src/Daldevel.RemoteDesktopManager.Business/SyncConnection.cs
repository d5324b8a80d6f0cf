using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Synchronizer settings of an entry.
	/// </summary>
	[Serializable]
	public class SyncConnection
	{
		/// <summary>
		/// Kind of synchronizer.
		/// </summary>
		public SyncConnectionType SyncType { get; set; }

		/// <summary>
		/// Add-on id of the synchronizer.
		/// </summary>
		public string ConnectionSubType { get; set; }

		/// <summary>
		/// True when the synchronizer runs by itself.
		/// </summary>
		public bool AutomaticSync { get; set; }

		/// <summary>
		/// True when the synchronizer runs without messages.
		/// </summary>
		public bool IsSilent { get; set; }

		/// <summary>
		/// Folder entries no longer matching are moved to.
		/// </summary>
		public string EntryMismatchDestinationGroup { get; set; }
	}
}
