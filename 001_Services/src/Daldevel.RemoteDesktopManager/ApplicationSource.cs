namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How the application was installed.
	/// </summary>
	public enum ApplicationSource
	{
		Standalone
	}
}
