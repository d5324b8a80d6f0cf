namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	/// <summary>
	/// Category a data source is listed under.
	/// </summary>
	public enum DataSourceCategory
	{
		Other = 0,
		Classic,
		Local,
		File,
		Database,
		Cloud,
		OnlineDrive,
		AddOn
	}
}
