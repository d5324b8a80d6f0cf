using System.IO;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Reads entries from this program's XML export (an array of entries, or one entry).
	/// </summary>
	public static class ConnectionFileReaderXml
	{
		/// <summary>Reads the entries of an XML text.</summary>
		public static Connection[] GetConnectionList(string xml)
		{
			if (string.IsNullOrEmpty(xml))
			{
				return new Connection[0];
			}
			Connection[] connections = ObjectSerializer.Deserialize(xml, typeof(Connection[]), false) as Connection[];
			if (connections != null)
			{
				return connections;
			}
			Connection single = ObjectSerializer.Deserialize(xml, typeof(Connection), false) as Connection;
			return single == null ? new Connection[0] : new[] { single };
		}

		/// <summary>Reads the entries of an XML file.</summary>
		public static Connection[] GetConnectionListFromFile(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return new Connection[0];
			}
			return GetConnectionList(File.ReadAllText(path));
		}

		/// <summary>Reads the entries of an XML file.</summary>
		public static Connection[] Read(string path)
		{
			return GetConnectionListFromFile(path);
		}
	}
}
