using System;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Formats the name, URL, address (host) and path of a data entry for copying and display.
	/// </summary>
	public static class ConnectionTextFormatter
	{
		/// <summary>Gets the name of an entry.</summary>
		public static string FormatName(Connection connection)
		{
			return connection == null ? string.Empty : connection.Name ?? string.Empty;
		}

		/// <summary>Gets the URL of a data entry (its main URL when it has no other).</summary>
		public static string FormatUrl(Connection connection)
		{
			if (connection == null || connection.DataEntry == null)
			{
				return string.Empty;
			}
			if (!string.IsNullOrEmpty(connection.DataEntry.Url))
			{
				return connection.DataEntry.Url;
			}
			return connection.DataEntry.UrlMain ?? string.Empty;
		}

		/// <summary>Gets the address of a data entry: its host, else the host of its URL.</summary>
		public static string FormatAddress(Connection connection)
		{
			if (connection == null || connection.DataEntry == null)
			{
				return string.Empty;
			}
			if (!string.IsNullOrEmpty(connection.DataEntry.Host))
			{
				return connection.DataEntry.Host;
			}
			Uri uri;
			return TryParse(FormatUrl(connection), out uri) ? uri.Host : string.Empty;
		}

		/// <summary>Gets the path of a data entry's URL.</summary>
		public static string FormatPath(Connection connection)
		{
			Uri uri;
			return TryParse(FormatUrl(connection), out uri) ? uri.AbsolutePath : string.Empty;
		}

		private static bool TryParse(string url, out Uri uri)
		{
			uri = null;
			if (string.IsNullOrEmpty(url))
			{
				return false;
			}
			if (Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				return true;
			}
			return Uri.TryCreate("http://" + url, UriKind.Absolute, out uri);
		}
	}
}
