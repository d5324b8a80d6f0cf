namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Which data source an entry is saved to.
	/// </summary>
	public enum ConnectionDataSourceDestination
	{
		Default = 0,
		Auto,
		Current,
		Global,
		Personal,
		Both,
		Recent,
		DataSource
	}
}
