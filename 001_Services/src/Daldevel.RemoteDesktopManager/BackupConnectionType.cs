namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Where a data source's backup goes.
	/// </summary>
	public enum BackupConnectionType
	{
		None = 0,
		Local,
		Online
	}
}
