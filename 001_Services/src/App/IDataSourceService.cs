using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Exposes the kinds of data source the program can create.
	/// </summary>
	public interface IDataSourceService
	{
		/// <summary>Gets one instance of each registered data-source kind.</summary>
		DataSourceBase[] DataSources { get; }
	}
}
