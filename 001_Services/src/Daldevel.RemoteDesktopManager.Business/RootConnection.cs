using System;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// Settings of the root entry of a data source.
	/// </summary>
	[Serializable]
	public class RootConnection
	{
		/// <summary>
		/// Version of the data of the data source.
		/// </summary>
		public int DataVersion { get; set; }
	}
}
