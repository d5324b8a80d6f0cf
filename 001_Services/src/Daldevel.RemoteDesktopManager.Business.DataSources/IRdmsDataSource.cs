namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
	/// <summary>
	/// Marks the data sources stored on a data source server.
	/// </summary>
	public interface IRdmsDataSource
	{
	}
}
