using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// What a synchronizer found for one synchronization entry.
	/// </summary>
	public class SyncSource
	{
		/// <summary>
		/// Creates the result of <paramref name="source"/>.
		/// </summary>
		public SyncSource(Connection source)
		{
			Source = source;
		}

		/// <summary>
		/// Synchronization entry.
		/// </summary>
		public Connection Source { get; private set; }

		/// <summary>
		/// Entries to add.
		/// </summary>
		public List<Connection> AddedConnections { get; } = new List<Connection>();

		/// <summary>
		/// Entries to delete.
		/// </summary>
		public List<Connection> DeletedConnections { get; } = new List<Connection>();

		/// <summary>
		/// Entries no longer in the synchronized folder, to move.
		/// </summary>
		public List<Connection> MismatchedConnections { get; } = new List<Connection>();
	}
}
