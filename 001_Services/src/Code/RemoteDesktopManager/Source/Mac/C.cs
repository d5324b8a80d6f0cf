/*
 * Exposes the tool registry as a session-tool connection type. Both explicitly implemented
 * properties return the same ToolRegistry.AllTools value, and every lookup, key and visibility
 * query goes straight to ToolRegistry. No state is kept in this class.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	public sealed class SessionToolProvider : ISessionTool, ConnectionTypeFactory<SessionToolConnectionType, SessionToolConnectionTypeDescriptor>, IConnectionTypeSync, IConnectionType
	{
		public string DisplayName
		{
			get
			{
				return StringTable.DecodeString(951090);
			}
		}

		SessionToolConnectionTypeDescriptor[] ConnectionTypeFactory<SessionToolConnectionType, SessionToolConnectionTypeDescriptor>.Handlers
		{
			get
			{
				return ToolRegistry.AllTools;
			}
		}

		/// <summary>
		/// Returns the same value as Handlers above, seen here through the sync interface.
		/// </summary>
		ApplicationGroup[] IConnectionTypeSync.ToolConnections
		{
			get
			{
				return ToolRegistry.AllTools;
			}
		}

		public SessionToolConnectionTypeDescriptor GetToolConnection(SessionToolConnectionType connectionType, string name)
		{
			return ToolRegistry.FindTool(connectionType, name);
		}

		public MacroScriptToolVisibility GetVisibility(Connection connection)
		{
			return ToolRegistry.GetToolVisibility(connection);
		}

		/// <summary>
		/// Builds the registry key from the same type-and-name pair that GetToolConnection uses to
		/// find the tool itself.
		/// </summary>
		public string GetToolName(SessionToolConnectionType connectionType, string name)
		{
			return ToolRegistry.GetToolKey(connectionType, name);
		}
	}
}
