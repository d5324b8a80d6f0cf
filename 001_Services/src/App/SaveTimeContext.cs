using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// Call sending the time of the last synchronization to the data source server.
	/// </summary>
	public sealed class SaveTimeContext
	{
		/// <summary>
		/// Client the call goes through.
		/// </summary>
		public DataSourceBase2 Owner;

		/// <summary>
		/// Time of the last synchronization.
		/// </summary>
		public DateTime lastSync;

		/// <summary>
		/// Sends the call.
		/// </summary>
		public SaveInfoEntity Execute()
		{
			return Owner.Invoke<SaveInfoEntity>("UpdateLastSync", new object[] { lastSync });
		}
	}
}
