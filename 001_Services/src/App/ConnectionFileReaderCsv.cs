using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Reads entries from a CSV file whose first line names the columns (Name, Group, ConnectionType, Host,
	/// Port, UserName, Domain, Password, Url, Description; others are ignored).
	/// </summary>
	public static class ConnectionFileReaderCsv
	{
		/// <summary>Reads the entries of a CSV text.</summary>
		public static Connection[] GetConnectionList(string csv)
		{
			List<Connection> connections = new List<Connection>();
			if (string.IsNullOrEmpty(csv))
			{
				return connections.ToArray();
			}
			List<string[]> rows = Parse(csv);
			if (rows.Count < 2)
			{
				return connections.ToArray();
			}
			string[] header = rows[0];
			for (int r = 1; r < rows.Count; r++)
			{
				Connection connection = new Connection();
				connection.ConnectionType = ConnectionType.RdpConnection;
				bool any = false;
				for (int c = 0; c < header.Length && c < rows[r].Length; c++)
				{
					string value = rows[r][c];
					if (string.IsNullOrEmpty(value))
					{
						continue;
					}
					any |= Apply(connection, header[c].Trim(), value);
				}
				if (any)
				{
					if (connection.ID == Guid.Empty)
					{
						connection.ID = Guid.NewGuid();
					}
					connections.Add(connection);
				}
			}
			return connections.ToArray();
		}

		/// <summary>Reads the entries of a CSV file.</summary>
		public static Connection[] GetConnectionListFromFile(string path)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				return new Connection[0];
			}
			return GetConnectionList(File.ReadAllText(path));
		}

		/// <summary>Reads the entries of a CSV file.</summary>
		public static Connection[] Read(string path)
		{
			return GetConnectionListFromFile(path);
		}

		private static bool Apply(Connection connection, string column, string value)
		{
			switch (column.ToLowerInvariant())
			{
				case "name":
					connection.Name = value;
					return true;
				case "group":
				case "folder":
					connection.Group = value;
					return true;
				case "connectiontype":
				case "type":
					ConnectionType type;
					if (Enum.TryParse(value, true, out type))
					{
						connection.ConnectionType = type;
					}
					return true;
				case "host":
					connection.Host = value;
					return true;
				case "port":
					int port;
					if (int.TryParse(value, out port))
					{
						connection.HostPort = port;
					}
					return true;
				case "username":
				case "user":
					connection.HostUserName = value;
					return true;
				case "domain":
					connection.HostDomain = value;
					return true;
				case "password":
					connection.HostPassword = value;
					return true;
				case "url":
					connection.Url = value;
					return true;
				case "description":
					connection.Description = value;
					return true;
				case "id":
					Guid id;
					if (Guid.TryParse(value, out id))
					{
						connection.ID = id;
					}
					return true;
				default:
					return false;
			}
		}

		private static List<string[]> Parse(string text)
		{
			List<string[]> rows = new List<string[]>();
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false;
			char separator = DetectSeparator(text);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (quoted)
				{
					if (c == '"')
					{
						if (i + 1 < text.Length && text[i + 1] == '"')
						{
							field.Append('"');
							i++;
						}
						else
						{
							quoted = false;
						}
					}
					else
					{
						field.Append(c);
					}
				}
				else if (c == '"')
				{
					quoted = true;
				}
				else if (c == separator)
				{
					fields.Add(field.ToString());
					field.Clear();
				}
				else if (c == '\n' || c == '\r')
				{
					if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					{
						i++;
					}
					fields.Add(field.ToString());
					field.Clear();
					if (fields.Count > 1 || fields[0].Length > 0)
					{
						rows.Add(fields.ToArray());
					}
					fields.Clear();
				}
				else
				{
					field.Append(c);
				}
			}
			fields.Add(field.ToString());
			if (fields.Count > 1 || fields[0].Length > 0)
			{
				rows.Add(fields.ToArray());
			}
			return rows;
		}

		private static char DetectSeparator(string text)
		{
			int end = text.IndexOf('\n');
			string first = end < 0 ? text : text.Substring(0, end);
			int commas = first.Split(',').Length;
			int semicolons = first.Split(';').Length;
			int tabs = first.Split('\t').Length;
			if (tabs > commas && tabs > semicolons)
			{
				return '\t';
			}
			return semicolons > commas ? ';' : ',';
		}
	}
}
