using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Business
{
	/// <summary>
	/// A saved search: its name, description and criteria (all must match).
	/// </summary>
	public class SearchItemParameters
	{
		private List<SearchItemData> data = new List<SearchItemData>();

		/// <summary>Gets or sets the name.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }

		/// <summary>Gets or sets whether sub-entries are searched too.</summary>
		public SearchItemSubConnectionMode SubConnectionMode { get; set; }

		/// <summary>Gets or sets the criteria.</summary>
		public List<SearchItemData> Data
		{
			get { return data; }
			set { data = value ?? new List<SearchItemData>(); }
		}
	}
}
