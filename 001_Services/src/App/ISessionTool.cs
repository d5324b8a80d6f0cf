using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The session tools (the "session tool" entry types): lookup, visibility and key of a tool.
	/// </summary>
	public interface ISessionTool
	{
		/// <summary>Gets the descriptor of a tool, or null.</summary>
		SessionToolConnectionTypeDescriptor GetToolConnection(SessionToolConnectionType connectionType, string name);

		/// <summary>Gets whether the tool of an entry is shown.</summary>
		MacroScriptToolVisibility GetVisibility(Connection connection);

		/// <summary>Gets the key of a tool.</summary>
		string GetToolName(SessionToolConnectionType connectionType, string name);
	}
}
