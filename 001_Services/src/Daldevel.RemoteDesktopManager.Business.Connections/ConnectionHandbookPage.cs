using System;

namespace Daldevel.RemoteDesktopManager.Business.Connections
{
	/// <summary>
	/// Page of the handbook (documentation) of an entry.
	/// </summary>
	[Serializable]
	public class ConnectionHandbookPage
	{
		/// <summary>Id of the page.</summary>
		public string ID { get; set; }

		/// <summary>Id of the entry the page documents.</summary>
		public string ConnectionID { get; set; }

		/// <summary>Title of the page.</summary>
		public string Name { get; set; }

		/// <summary>Content of the page.</summary>
		public string Data { get; set; }

		/// <summary>Position of the page in the handbook.</summary>
		public int SortPriority { get; set; }

		/// <summary>The page is shown first.</summary>
		public bool Default { get; set; }

		/// <summary>When the page was created.</summary>
		public DateTime CreationDate { get; set; }

		/// <summary>User (data source login) who created the page.</summary>
		public string CreationUsername { get; set; }

		/// <summary>User (system login) who created the page.</summary>
		public string CreationLoggedUsername { get; set; }

		/// <summary>When the page was last changed.</summary>
		public DateTime ModifiedDate { get; set; }

		/// <summary>User (data source login) who last changed the page.</summary>
		public string ModifiedUsername { get; set; }

		/// <summary>User (system login) who last changed the page.</summary>
		public string ModifiedLoggedUsername { get; set; }
	}
}
