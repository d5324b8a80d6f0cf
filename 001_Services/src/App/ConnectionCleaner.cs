using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Follows the prepared copies of opened entries (which hold resolved credentials) and releases what
	/// their handlers took once a newer copy of the same entry is opened; also saves the bookkeeping of an
	/// entry (creation source, last change) straight to its data source.
	/// </summary>
	public class ConnectionCleaner
	{
		private readonly Dictionary<Guid, Connection> opened = new Dictionary<Guid, Connection>();

		/// <summary>
		/// Follows the prepared copy of an opened entry, releasing the previous copy of the same entry.
		/// </summary>
		public void Add(Connection connection)
		{
			if (connection == null)
			{
				return;
			}
			Connection previous;
			lock (opened)
			{
				opened.TryGetValue(connection.ID, out previous);
				opened[connection.ID] = connection;
			}
			if (previous != null && !ReferenceEquals(previous, connection))
			{
				ConnectionHandlerRegistry.ReleaseConnection(previous);
			}
		}

		/// <summary>
		/// Stamps an entry with its creation source and last change, and writes it to the current data
		/// source without logging a new save.
		/// </summary>
		public static void SaveModifiedInformationToDataSource(Connection connection)
		{
			if (connection == null || ConnectionService2.CurrentDataSource == null || ConnectionService2.CurrentDataSource.IsReadOnly)
			{
				return;
			}
			if (string.IsNullOrEmpty(connection.CreationSource))
			{
				connection.CreationSource = Environment.MachineName;
			}
			connection.UpdatedBy = Environment.UserName;
			connection.UpdateDateTime = DateTime.Now;
			ConnectionService2.CurrentDataSource.SaveConnection(connection);
		}
	}
}
