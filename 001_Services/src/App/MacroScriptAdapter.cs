/*
 * Forwards IMacroScriptTool queries about a tool id or a Connection to the static FilterPredicates
 * helpers and returns their results unchanged; DisplayName comes from StringTable by numeric key.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

using Daldevel;

namespace App
{
    sealed public class MacroScriptAdapter : IMacroScriptTool, IConnectionType
    {
        public MacroScriptAdapter() { }

        public string DisplayName {
            get { return StringTable.DecodeString(952611); }
        }

        public MacroScriptToolVisibility GetToolVisibility(string id)
        {
            return FilterPredicates.GetToolVisibility(id);
        }

        public bool IsMacroSupported(Connection connection)
        {
            return FilterPredicates.IsMacroSupported(connection);
        }

        public bool IsMacroEnabled(Connection connection)
        {
            return FilterPredicates.IsMacroEnabled(connection);
        }

        public bool CanLaunch(Connection connection, ToolCredentialSource? credentialSource = default(ToolCredentialSource?))
        {
            // A null credentialSource, which is the default, is forwarded as null rather than
            // replaced, so FilterPredicates decides what a missing source means.
            return FilterPredicates.CanLaunch(connection, credentialSource);
        }
    }
}
