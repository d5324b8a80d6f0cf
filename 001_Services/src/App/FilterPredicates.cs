using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using RemoteDesktopManager.AddOn;

namespace App
{
	/// <summary>
	/// Tests used to filter the entry lists.
	/// </summary>
	public static class FilterPredicates
	{
		private static readonly HashSet<string> sessionToolAddOns = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// Gets whether an entry's type is allowed (not restricted by the options or the data source).
		/// </summary>
		public static bool IsAllowed(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}
			ConnectionHandler handler = ConnectionHandlerRegistry.FindHandler(connection);
			if (handler == null)
			{
				return true;
			}
			return !ConnectionService2.IsRestrictedConnection(handler);
		}

		/// <summary>
		/// Gets whether an entry is an inventory entry: an inventory report, or a session tool brought by a
		/// session tool add-on.
		/// </summary>
		public static bool IsInventoryConnection(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}
			if (connection.ConnectionType == ConnectionType.InventoryReport)
			{
				return true;
			}
			if (connection.ConnectionType != ConnectionType.SessionTool)
			{
				return false;
			}
			lock (sessionToolAddOns)
			{
				return connection.ConnectionSubType != null && sessionToolAddOns.Contains(connection.ConnectionSubType);
			}
		}

		/// <summary>Registers a session tool add-on, whose entries are inventory entries.</summary>
		public static void RegisterAddOn(ISessionToolAddOn addOn)
		{
			if (addOn == null || addOn.AddOnID == Guid.Empty)
			{
				return;
			}
			lock (sessionToolAddOns)
			{
				sessionToolAddOns.Add(addOn.AddOnID.ToString());
			}
		}
	}
}
