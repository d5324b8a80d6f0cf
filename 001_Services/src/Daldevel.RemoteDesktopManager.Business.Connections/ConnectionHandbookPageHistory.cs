using System;

namespace Daldevel.RemoteDesktopManager.Business.Connections
{
	/// <summary>
	/// Former version of a handbook page.
	/// </summary>
	[Serializable]
	public class ConnectionHandbookPageHistory
	{
		/// <summary>Id of the history record.</summary>
		public string ID { get; set; }

		/// <summary>Kind of change recorded.</summary>
		public string HistoryType { get; set; }

		/// <summary>Id of the page.</summary>
		public string ConnectionHandbookPageID { get; set; }

		/// <summary>Id of the entry the page documents.</summary>
		public string ConnectionID { get; set; }

		/// <summary>Title of the page at that time.</summary>
		public string Name { get; set; }

		/// <summary>Content of the page at that time.</summary>
		public string Data { get; set; }

		/// <summary>When the change was made.</summary>
		public DateTime ModifiedDate { get; set; }

		/// <summary>User (data source login) who made the change.</summary>
		public string ModifiedUsername { get; set; }

		/// <summary>User (system login) who made the change.</summary>
		public string ModifiedLoggedUsername { get; set; }
	}
}
