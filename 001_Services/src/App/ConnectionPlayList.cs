using System;

namespace App
{
	/// <summary>
	/// A named list of entries opened one after the other.
	/// </summary>
	[Serializable]
	public class ConnectionPlayList
	{
		/// <summary>Initializes an empty list (for the serializer).</summary>
		public ConnectionPlayList()
			: this(string.Empty, new ConnectionPlayListItem[0])
		{
		}

		/// <summary>
		/// Initializes a list; the items are copied.
		/// </summary>
		public ConnectionPlayList(string name, ConnectionPlayListItem[] list)
		{
			Name = name;
			List = list == null ? new ConnectionPlayListItem[0] : Copy(list);
		}

		/// <summary>
		/// Initializes a list of entries, opened in their default mode in the given order.
		/// </summary>
		public ConnectionPlayList(string name, Daldevel.RemoteDesktopManager.Business.Connection[] connections)
		{
			Name = name;
			System.Collections.Generic.List<ConnectionPlayListItem> items = new System.Collections.Generic.List<ConnectionPlayListItem>();
			if (connections != null)
			{
				foreach (Daldevel.RemoteDesktopManager.Business.Connection connection in connections)
				{
					if (connection != null)
					{
						items.Add(new ConnectionPlayListItem(connection.DataSourceID, connection.ID, Daldevel.RemoteDesktopManager.OpenConnectionMode.Default, connection.GroupMain, items.Count));
					}
				}
			}
			List = items.ToArray();
		}

		/// <summary>Gets or sets the name of the list.</summary>
		public string Name { get; set; }

		/// <summary>Gets or sets the description.</summary>
		public string Description { get; set; }

		/// <summary>Gets or sets the image of the list.</summary>
		public byte[] Image { get; set; }

		/// <summary>Gets or sets the MD5 of the image.</summary>
		public string ImageMD5 { get; set; }

		/// <summary>Gets or sets the milliseconds to wait between two entries.</summary>
		public int WaitTime { get; set; }

		/// <summary>Gets or sets the entries.</summary>
		public ConnectionPlayListItem[] List { get; set; }

		private static ConnectionPlayListItem[] Copy(ConnectionPlayListItem[] items)
		{
			ConnectionPlayListItem[] copy = new ConnectionPlayListItem[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				ConnectionPlayListItem item = items[i];
				copy[i] = item == null ? null : new ConnectionPlayListItem(item.DataSourceID, item.ConnectionID, item.OpenConnectionMode, item.Group, item.Index);
			}
			return copy;
		}
	}
}
