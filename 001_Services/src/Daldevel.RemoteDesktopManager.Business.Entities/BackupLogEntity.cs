namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	using System;

	/// <summary>
	/// A record of a backup made by the server.
	/// </summary>
	[Serializable]
	public class BackupLogEntity
	{
		/// <summary>Gets or sets the identifier.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets when the backup was made.</summary>
		public DateTime BackupDate { get; set; }

		/// <summary>Gets or sets the file written.</summary>
		public string FileName { get; set; }

		/// <summary>Gets or sets whether it succeeded.</summary>
		public bool Succeeded { get; set; }

		/// <summary>Gets or sets the message.</summary>
		public string Message { get; set; }
	}
}
