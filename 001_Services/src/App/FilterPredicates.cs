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

		/// <summary>
		/// Gets whether the session tool with the given key (<see cref="ToolRegistry.GetToolKey(SessionToolConnectionType, string)"/>)
		/// is shown; unknown keys are shown by default.
		/// </summary>
		public static MacroScriptToolVisibility GetToolVisibility(string id)
		{
			foreach (SessionToolConnectionTypeDescriptor descriptor in ToolRegistry.AllTools)
			{
				if (string.Equals(ToolRegistry.GetToolKey(descriptor.ConnectionType, ((ISubTypedDocumentHandler)descriptor).ConnectionSubType), id, StringComparison.OrdinalIgnoreCase))
				{
					return descriptor.DefaultVisibility;
				}
			}
			return MacroScriptToolVisibility.ShowByDefault;
		}

		/// <summary>
		/// Gets whether an entry is a macro, a script or a session tool this program has (templates excluded).
		/// </summary>
		public static bool IsMacroSupported(Connection connection)
		{
			if (connection == null || !connection.IsSessionScriptTool(false))
			{
				return false;
			}
			if (connection.ConnectionType != ConnectionType.SessionTool)
			{
				return true;
			}
			SessionToolConnectionTypeDescriptor descriptor = connection.Tools == null ? null : ToolRegistry.FindTool(connection.Tools.ConnectionType, connection.Tools.ConnectionSubType);
			return descriptor != null && descriptor.IsSupported;
		}

		/// <summary>
		/// Gets whether an entry's macro, script or tool may be used: supported and its type allowed.
		/// </summary>
		public static bool IsMacroEnabled(Connection connection)
		{
			return IsMacroSupported(connection) && IsAllowed(connection);
		}

		/// <summary>
		/// Gets whether an entry's macro, script or tool can be launched; with the entry's own credentials it
		/// needs a user name.
		/// </summary>
		public static bool CanLaunch(Connection connection, ToolCredentialSource? credentialSource)
		{
			if (!IsMacroEnabled(connection))
			{
				return false;
			}
			return credentialSource != ToolCredentialSource.Connection || !string.IsNullOrEmpty(connection.UserName);
		}
	}
}
