namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Platform the application is built for.
	/// </summary>
	public enum ApplicationPlatform
	{
		Mac
	}
}
