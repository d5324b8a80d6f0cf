using System;
using System.Linq;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Filters of the entry list: the text typed in the quick filter (shared by the application) and the
	/// departments given on the command line (per data source).
	/// </summary>
	[Serializable]
	public class FilterSettings
	{
		private static string filter;

		/// <summary>
		/// Text of the quick filter in use.
		/// </summary>
		public static string Filter => filter ?? QuickConnectFilterTextStartUp;

		/// <summary>
		/// Text put in the quick filter at start-up (command line).
		/// </summary>
		public static string QuickConnectFilterTextStartUp { get; set; }

		/// <summary>
		/// Makes <paramref name="text"/> the quick filter in use.
		/// </summary>
		public static void Apply(string text)
		{
			filter = string.IsNullOrWhiteSpace(text) ? null : text.Trim();
		}

		/// <summary>
		/// Departments (top folders) the entries must be in, given on the command line.
		/// </summary>
		[XmlIgnore]
		public string[] DepartmentCommandLine { get; set; }

		/// <summary>
		/// Whether a filter is set.
		/// </summary>
		[XmlIgnore]
		public bool HasFilters => (DepartmentCommandLine != null && DepartmentCommandLine.Length > 0) || !string.IsNullOrEmpty(Filter);

		/// <summary>
		/// Whether <paramref name="connection"/> passes the filters.
		/// </summary>
		public bool IsMatch(Connection connection)
		{
			if (connection == null)
			{
				return false;
			}

			if (DepartmentCommandLine != null && DepartmentCommandLine.Length > 0)
			{
				var group = connection.Group ?? string.Empty;
				var top = group.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? string.Empty;
				if (!DepartmentCommandLine.Any(d => string.Equals(d, top, StringComparison.OrdinalIgnoreCase)))
				{
					return false;
				}
			}

			var text = Filter;
			if (!string.IsNullOrEmpty(text))
			{
				return Contains(connection.Name, text) || Contains(connection.Host, text) || Contains(connection.Group, text);
			}

			return true;
		}

		/// <summary>
		/// Same as <see cref="IsMatch"/>.
		/// </summary>
		public bool Test(Connection connection)
		{
			return IsMatch(connection);
		}

		private static bool Contains(string value, string text)
		{
			return !string.IsNullOrEmpty(value) && value.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}
}
