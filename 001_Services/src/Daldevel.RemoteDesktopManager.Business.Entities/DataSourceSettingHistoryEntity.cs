using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// Former version of the settings of a data source.
	/// </summary>
	[Serializable]
	public class DataSourceSettingHistoryEntity
	{
		/// <summary>
		/// Number of the history record.
		/// </summary>
		public int ID { get; set; }

		/// <summary>
		/// When the settings were changed.
		/// </summary>
		public DateTime ModifiedDate { get; set; }

		/// <summary>
		/// User (data source login) who changed the settings.
		/// </summary>
		public string ModifiedUserName { get; set; }

		/// <summary>
		/// User (system login) who changed the settings.
		/// </summary>
		public string ModifiedLoggedUserName { get; set; }

		/// <summary>
		/// Settings (xml) at that time.
		/// </summary>
		public string Data { get; set; }

		/// <summary>
		/// The change was handled by the server.
		/// </summary>
		public bool EventProcessed { get; set; }
	}
}
