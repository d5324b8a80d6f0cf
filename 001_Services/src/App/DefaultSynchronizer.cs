using System;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Synchronizer of the entries kept under a synchronization entry (its sub entries are the source).
	/// </summary>
	public sealed class DefaultSynchronizer : Synchronizer
	{
		/// <summary>
		/// Initializes the synchronizer of the sub entries.
		/// </summary>
		public DefaultSynchronizer()
			: base(SyncConnectionType.DaldevelCloud)
		{
		}

		/// <summary>
		/// Kind of synchronization handled.
		/// </summary>
		public override SyncConnectionType SynchronizationType => SyncConnectionType.DaldevelCloud;

		/// <summary>
		/// Copies of the sub entries of the synchronization entry, placed in its folder.
		/// </summary>
		protected override Connection[] FetchSourceConnections(Connection syncEntry)
		{
			var children = syncEntry.Children ?? new Connection[0];
			return children.Where(c => c != null).Select(c =>
			{
				var copy = c.Clone(true, true);
				copy.Group = syncEntry.Group;
				return copy;
			}).ToArray();
		}
	}
}
