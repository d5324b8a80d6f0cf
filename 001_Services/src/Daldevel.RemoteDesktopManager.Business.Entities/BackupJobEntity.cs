using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// Backup job of a server data source.
	/// </summary>
	[Serializable]
	public class BackupJobEntity
	{
		/// <summary>
		/// Id of the job.
		/// </summary>
		public Guid ID { get; set; }
	}
}
