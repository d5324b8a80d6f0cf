namespace App
{
	/// <summary>
	/// Called when a data source goes offline or online.
	/// </summary>
	/// <param name="dataSource">The data source.</param>
	/// <param name="isOffline">Whether it is offline now.</param>
	public delegate void OfflineCallback(DataSourceBase dataSource, bool isOffline);
}
