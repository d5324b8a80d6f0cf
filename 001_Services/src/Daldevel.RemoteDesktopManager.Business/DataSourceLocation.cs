using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Where the user was at the application's shutdown: the data source that was open, restored at the restart.
	/// </summary>
	[Serializable]
	public class DataSourceLocation
	{
		/// <summary>
		/// ID of the data source that was open.
		/// </summary>
		public Guid DataSourceID { get; set; }
	}
}
