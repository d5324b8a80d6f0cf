using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// The macro, script and session tool entries: whether they are shown, supported, enabled and can be launched.
	/// </summary>
	public interface IMacroScriptTool
	{
		/// <summary>Gets whether the tool with the given key is shown.</summary>
		MacroScriptToolVisibility GetToolVisibility(string id);

		/// <summary>Gets whether an entry is a macro, script or tool this program supports.</summary>
		bool IsMacroSupported(Connection connection);

		/// <summary>Gets whether an entry's macro, script or tool may be used.</summary>
		bool IsMacroEnabled(Connection connection);

		/// <summary>Gets whether an entry's macro, script or tool can be launched with the given credentials.</summary>
		bool CanLaunch(Connection connection, ToolCredentialSource? credentialSource = null);
	}
}
