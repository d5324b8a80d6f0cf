namespace Daldevel.Server.ApiWrapper.Models
{
	using System;

	/// <summary>
	/// Figures the server reports about its data source, for the diagnostic report.
	/// </summary>
	[Serializable]
	public class ServerDiagnostic
	{
		/// <summary>Gets or sets the repository the user is in.</summary>
		public string CurrentRepositoryId { get; set; }

		/// <summary>Gets or sets the size of the entries' data, in bytes.</summary>
		public long EntriesSize { get; set; }

		/// <summary>Gets or sets the size of the settings, in bytes.</summary>
		public long SettingsSize { get; set; }

		/// <summary>Gets or sets the size of the user specific settings, in bytes.</summary>
		public long UserSpecificSettingsSize { get; set; }

		/// <summary>Gets or sets the protocol of the connection to the database.</summary>
		public string ConnectionProtocol { get; set; }

		/// <summary>Gets or sets a value indicating whether entry states are kept.</summary>
		public bool AllowConnectionStates { get; set; }

		/// <summary>Gets or sets the number of repositories.</summary>
		public int RepositoryCount { get; set; }

		/// <summary>Gets or sets the number of entries.</summary>
		public int EntryCount { get; set; }

		/// <summary>Gets or sets the number of items.</summary>
		public int ItemCount { get; set; }

		/// <summary>Gets or sets the number of sessions.</summary>
		public int SessionCount { get; set; }

		/// <summary>Gets or sets the number of data entries.</summary>
		public int DataEntryCount { get; set; }

		/// <summary>Gets or sets the number of credentials.</summary>
		public int CredentialCount { get; set; }

		/// <summary>Gets or sets the number of sub-entries.</summary>
		public int SubConnectionCount { get; set; }

		/// <summary>Gets or sets the number of documents.</summary>
		public int DocumentCount { get; set; }

		/// <summary>Gets or sets the number of contacts.</summary>
		public int ContactCount { get; set; }

		/// <summary>Gets or sets the version of the session tools.</summary>
		public int SessionToolCount { get; set; }

		/// <summary>Gets or sets the version of the folders cache.</summary>
		public int GroupCount { get; set; }

		/// <summary>Gets or sets the number of virtual folders.</summary>
		public int VirtualFolderCount { get; set; }

		/// <summary>Gets or sets the number of custom images.</summary>
		public int CustomImageCount { get; set; }

		/// <summary>Gets or sets the number of RTF notes.</summary>
		public int RTFNoteCount { get; set; }

		/// <summary>Gets or sets the version of the server.</summary>
		public string ConnectionServerVersion { get; set; }

		/// <summary>Gets or sets the version of the entries history.</summary>
		public string ConnectionHistoryVersion { get; set; }
	}
}
