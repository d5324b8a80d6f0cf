using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Refreshes an entry of a data source once it changed.
	/// </summary>
	public sealed class SessionUpdater
	{
		/// <summary>The entry to refresh.</summary>
		public Guid TargetId { get; set; }

		/// <summary>The data source of the entry.</summary>
		public Guid SourceId { get; set; }

		/// <summary>Reloads the entry when its data source is still the current one.</summary>
		public void ApplyUpdate()
		{
			if (ConnectionService2.CurrentDataSource == null || !Equals(ConnectionService2.CurrentDataSource.ID, SourceId))
				return;
			Connection connection = ConnectionService2.FindConnection(TargetId);
			if (connection != null)
				ConnectionService2.RefreshConnection(connection);
		}
	}
}
