using System;
using Daldevel.RemoteDesktopManager.Business.Entities;

namespace App
{
	/// <summary>
	/// What a SQL data source knows of its database: the unique id given when the database was created,
	/// its hash, and the offline login kept for it.
	/// </summary>
	public class SqlDatabaseInfo
	{
		/// <summary>
		/// Unique id of the database (empty when unknown).
		/// </summary>
		public Guid DatabaseUniqueId { get; set; }

		/// <summary>
		/// Whether the database was just created (no entry saved yet).
		/// </summary>
		public bool IsNew { get; set; }

		/// <summary>
		/// Hash of the database content as last read.
		/// </summary>
		public string Hash { get; set; }

		/// <summary>
		/// Offline login kept for the database, or null.
		/// </summary>
		public OfflineSecurityInfo SecurityInfo { get; set; }

		/// <summary>
		/// Offline login of a database: the user allowed to open the offline cache and the hash checking his password.
		/// </summary>
		public class OfflineSecurityInfo
		{
			/// <summary>
			/// Hash of the offline password.
			/// </summary>
			public string OfflineHash { get; set; }

			/// <summary>
			/// Name of the user allowed offline.
			/// </summary>
			public string OfflineUser { get; set; }

			/// <summary>
			/// Account of the user allowed offline.
			/// </summary>
			public UserEntity OfflineUserEntity { get; set; }
		}
	}
}
