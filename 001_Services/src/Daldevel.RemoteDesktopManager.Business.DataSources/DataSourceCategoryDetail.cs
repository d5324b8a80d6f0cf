namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	/// <summary>
	/// Finer category of a data source.
	/// </summary>
	public enum DataSourceCategoryDetail
	{
		Undefined = 0,
		None,
		Local,
		Connection,
		Json,
		DatabaseSql,
		RemoteDesktopManagerOnline,
		AddOn
	}
}
