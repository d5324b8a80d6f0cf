using System.IO;
using Daldevel.RemoteDesktopManager.Business;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App
{
	/// <summary>
	/// Reads entries from a JSON export: an array of entries, or an object whose <c>Connections</c> holds them.
	/// </summary>
	public static class ConnectionFileReaderJson
	{
		/// <summary>Reads the entries of a JSON text.</summary>
		public static Connection[] GetConnectionList(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return new Connection[0];
			}
			try
			{
				JToken token = JToken.Parse(json);
				if (token.Type == JTokenType.Object)
				{
					JToken list = token["Connections"] ?? token["connections"];
					if (list != null)
					{
						token = list;
					}
					else
					{
						Connection single = token.ToObject<Connection>();
						return single == null ? new Connection[0] : new[] { single };
					}
				}
				return token.ToObject<Connection[]>() ?? new Connection[0];
			}
			catch (JsonException ex)
			{
				Logger.Log("Unable to read the entries: " + ex.Message);
				return new Connection[0];
			}
		}

		/// <summary>Reads the entries of a JSON file.</summary>
		public static Connection[] GetConnectionListFromFile(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return new Connection[0];
			}
			return GetConnectionList(File.ReadAllText(path));
		}

		/// <summary>Reads the entries of a JSON file.</summary>
		public static Connection[] Read(string path)
		{
			return GetConnectionListFromFile(path);
		}
	}
}
