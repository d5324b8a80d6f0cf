using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// A check run over the entries that raises a notification for each entry needing attention.
	/// </summary>
	public abstract class ConnectionDescriptor
	{
		/// <summary>
		/// Initializes a check.
		/// </summary>
		protected ConnectionDescriptor(string id, bool canIgnore)
		{
			ID = id;
			CanIgnore = canIgnore;
		}

		/// <summary>Gets the identifier of the check.</summary>
		public string ID { get; private set; }

		/// <summary>Gets whether the user may silence the check.</summary>
		public bool CanIgnore { get; private set; }

		/// <summary>Gets whether an entry needs attention, and the message to show.</summary>
		protected abstract bool NeedsAttention(Connection connection, out string message);

		/// <summary>Runs the check over the loaded entries.</summary>
		public ConnectionItem[] GetConnectionItems()
		{
			List<ConnectionItem> items = new List<ConnectionItem>();
			foreach (Connection connection in ConnectionService2.AllConnections2 ?? new Connection[0])
			{
				string message;
				if (connection != null && NeedsAttention(connection, out message))
				{
					items.Add(new ConnectionItem(connection.ID, ID, message));
				}
			}
			return items.ToArray();
		}

		/// <summary>Gets whether the entry of a notification no longer needs attention.</summary>
		public bool IsHandledBy(ConnectionItem item)
		{
			if (item == null)
			{
				return true;
			}
			Connection connection = ConnectionService2.FindConnection(item.ConnectionID);
			string message;
			return connection == null || !NeedsAttention(connection, out message);
		}
	}
}
