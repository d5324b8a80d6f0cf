using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Keeps the entries made from a synchronization entry in step with their source: entries the source
	/// gives and the data source lacks are added, entries the source no longer gives are deleted, and
	/// entries moved out of the synchronized folder are reported as mismatched.
	/// </summary>
	public abstract class Synchronizer : ApplicationGroup, ISubTypedDocumentHandler
	{
		/// <summary>
		/// Initializes a synchronizer of a kind of synchronization.
		/// </summary>
		protected Synchronizer(SyncConnectionType synchronizationType)
			: base(synchronizationType, null, null)
		{
		}

		/// <summary>
		/// Kind of synchronization handled.
		/// </summary>
		public abstract SyncConnectionType SynchronizationType { get; }

		/// <summary>
		/// Entries the source of <paramref name="syncEntry"/> gives now.
		/// </summary>
		protected abstract Connection[] FetchSourceConnections(Connection syncEntry);

		/// <summary>
		/// Compares the source of <paramref name="syncEntry"/> with the current data source and records the
		/// result in <paramref name="context"/>. False when nothing could be read.
		/// </summary>
		public bool Execute(SyncContext context, Connection syncEntry)
		{
			if (context == null || syncEntry == null)
			{
				return false;
			}

			SyncSource result = null;
			try
			{
				var fetched = FetchSourceConnections(syncEntry);
				if (fetched == null)
				{
					return false;
				}

				var creationSource = syncEntry.ID.ToString();
				var dataSource = DataSourceManager.CurrentDataSource;
				var existing = (dataSource == null ? null : dataSource.GetConnections()) ?? new Connection[0];
				var made = existing.Where(c => c != null && string.Equals(c.CreationSource, creationSource, StringComparison.OrdinalIgnoreCase)).ToList();

				result = new SyncSource(syncEntry);
				foreach (var connection in fetched.Where(c => c != null))
				{
					if (!made.Any(m => m.ID == connection.ID))
					{
						connection.CreationSource = creationSource;
						result.AddedConnections.Add(connection);
					}
				}
				foreach (var connection in made)
				{
					if (!fetched.Any(f => f != null && f.ID == connection.ID))
					{
						result.DeletedConnections.Add(connection);
					}
					else if (!IsInGroup(connection, syncEntry.Group) && !string.IsNullOrEmpty(syncEntry.Sync.EntryMismatchDestinationGroup)
						&& !string.Equals(connection.Group, syncEntry.Sync.EntryMismatchDestinationGroup, StringComparison.OrdinalIgnoreCase))
					{
						result.MismatchedConnections.Add(connection);
					}
				}
				return true;
			}
			finally
			{
				context.Complete(result);
			}
		}

		private static bool IsInGroup(Connection connection, string group)
		{
			if (string.IsNullOrEmpty(group))
			{
				return true;
			}
			var entryGroup = connection.Group ?? string.Empty;
			return entryGroup.Equals(group, StringComparison.OrdinalIgnoreCase) || entryGroup.StartsWith(group + "\\", StringComparison.OrdinalIgnoreCase);
		}

		#region ISubTypedDocumentHandler

		/// <summary>Sub type of synchronization handled (empty for the plain type).</summary>
		public virtual string ConnectionSubType => string.Empty;

		/// <summary>Name of the synchronizer.</summary>
		public override string Name => SynchronizationType.ToString();

		/// <summary>Sub type name.</summary>
		public virtual string SubConnectionTypeName => ConnectionSubType;

		/// <summary>Sub type, compared case-insensitively.</summary>
		public virtual string SubType => ConnectionSubType;

		/// <summary>Not a vault handler.</summary>
		public virtual string VaultType => string.Empty;

		/// <summary>Nothing is translated.</summary>
		public override void RefreshControlsFromLanguage()
		{
		}

		/// <summary>Name of the type of a synchronization entry.</summary>
		public override string TypeName(Connection connection)
		{
			return Name;
		}

		#endregion
	}
}
