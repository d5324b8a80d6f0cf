using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The outcome of preparing entries for an import: the entries read, those to add, and how many were
	/// added, skipped, ignored or overwrite existing ones.
	/// </summary>
	public class ConnectionQueryResult
	{
		private readonly List<Connection> added = new List<Connection>();

		/// <summary>
		/// Initializes the outcome for the entries read.
		/// </summary>
		public ConnectionQueryResult(Connection[] connections)
		{
			Connections = connections ?? new Connection[0];
		}

		/// <summary>Gets the entries read.</summary>
		public Connection[] Connections { get; private set; }

		/// <summary>Gets the entries to add.</summary>
		public Connection[] AddedConnections
		{
			get { return added.ToArray(); }
		}

		/// <summary>Gets the number of entries read.</summary>
		public int TotalCount
		{
			get { return Connections.Length; }
		}

		/// <summary>Gets the number of entries to add.</summary>
		public int AddCount
		{
			get { return added.Count; }
		}

		/// <summary>Gets the number of entries skipped.</summary>
		public int SkipCount { get; private set; }

		/// <summary>Gets the number of entries ignored.</summary>
		public int IgnoreCount { get; private set; }

		/// <summary>Gets the number of entries that overwrite existing ones.</summary>
		public int OverwriteCount { get; private set; }

		/// <summary>Adds an entry to add.</summary>
		public void Add(Connection connection)
		{
			if (connection != null)
			{
				added.Add(connection);
			}
		}

		/// <summary>Counts a skipped entry.</summary>
		public void Skip()
		{
			SkipCount++;
		}

		/// <summary>Counts an ignored entry.</summary>
		public void Ignore()
		{
			IgnoreCount++;
		}

		/// <summary>Counts an entry that overwrites an existing one.</summary>
		public void Overwrite()
		{
			OverwriteCount++;
		}
	}
}
