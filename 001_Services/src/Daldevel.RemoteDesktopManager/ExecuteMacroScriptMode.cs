namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Why a macro script is run.
	/// </summary>
	public enum ExecuteMacroScriptMode
	{
		FromRunButton = 0,
		Connect = 1
	}
}
