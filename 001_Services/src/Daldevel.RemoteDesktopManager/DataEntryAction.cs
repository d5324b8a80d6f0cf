namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Default action of an information entry.
	/// </summary>
	public enum DataEntryAction
	{
		None = 0,
		ApplicationLogin = 1,
		ExportCsv = 2,
		LinkedApplication = 3,
		StaticUrl = 4,
		ViewConnectionString = 5,
		WebLogin = 6
	}
}
