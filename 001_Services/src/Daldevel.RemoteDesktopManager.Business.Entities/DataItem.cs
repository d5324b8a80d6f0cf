using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
	/// <summary>
	/// A node of the tree of a repository's entries as the server sends it.
	/// </summary>
	[Serializable]
	public class DataItem
	{
		/// <summary>Initializes an empty node.</summary>
		public DataItem()
		{
			Children = new List<DataItem>();
		}

		/// <summary>Gets or sets the identifier of the node's entry.</summary>
		public Guid ID { get; set; }

		/// <summary>Gets or sets the name of the node.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the child nodes.</summary>
		public List<DataItem> Children { get; set; }

		/// <summary>Gets or sets the parent node (set after the tree is read).</summary>
		[JsonIgnore]
		public DataItem Parent { get; set; }
	}
}
