namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;
	using App;
	using Daldevel.RemoteDesktopManager;

	/// <summary>
	/// A backup kept by the online service.
	/// </summary>
	[Serializable]
	public class RDMOBackupHistory
	{
		/// <summary>Gets or sets the number of the backup.</summary>
		public int ID { get; set; }

		/// <summary>Gets or sets the data source.</summary>
		public string DataSourceName { get; set; }

		/// <summary>Gets or sets when it was made.</summary>
		public DateTime CreationDate { get; set; }

		/// <summary>Gets or sets the number of entries.</summary>
		public int EntryCount { get; set; }

		/// <summary>Gets or sets the number of items.</summary>
		public int ItemCount { get; set; }

		/// <summary>Gets or sets the machine.</summary>
		public string MachineName { get; set; }

		/// <summary>Gets or sets the user.</summary>
		public string UserName { get; set; }

		/// <summary>Gets or sets the note.</summary>
		public string Note { get; set; }

		/// <summary>Gets or sets a value indicating whether it is kept (starred).</summary>
		public bool Star { get; set; }

		/// <summary>Gets or sets a value indicating whether the user asked for it.</summary>
		public bool ManualBackup { get; set; }
	}
}
