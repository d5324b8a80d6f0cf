using System;
using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// One entry of a play list: where the entry is, how it opens and its place in the list.
	/// </summary>
	[Serializable]
	public class ConnectionPlayListItem
	{
		/// <summary>Initializes an empty item (for the serializer).</summary>
		public ConnectionPlayListItem()
		{
		}

		/// <summary>
		/// Initializes an item.
		/// </summary>
		public ConnectionPlayListItem(Guid dataSourceID, Guid connectionID, OpenConnectionMode openConnectionMode, string group, int index)
		{
			DataSourceID = dataSourceID;
			ConnectionID = connectionID;
			OpenConnectionMode = openConnectionMode;
			Group = group;
			Index = index;
		}

		/// <summary>Gets or sets the data source of the entry.</summary>
		public Guid DataSourceID { get; set; }

		/// <summary>Gets or sets the identifier of the entry.</summary>
		public Guid ConnectionID { get; set; }

		/// <summary>Gets or sets how the entry opens.</summary>
		public OpenConnectionMode OpenConnectionMode { get; set; }

		/// <summary>Gets or sets the folder of the entry.</summary>
		public string Group { get; set; }

		/// <summary>Gets or sets the place of the entry in the list.</summary>
		public int Index { get; set; }
	}
}
