using System;

namespace Daldevel.RemoteDesktopManager.Business.Connections
{
	/// <summary>
	/// Short description of the handbook pages of an entry, as exchanged with the server.
	/// </summary>
	[Serializable]
	public class ConnectionHandbookPageSummary
	{
		/// <summary>Id of the entry.</summary>
		public string ConnectionID { get; set; }

		/// <summary>Title of the page.</summary>
		public string Name { get; set; }
	}
}
