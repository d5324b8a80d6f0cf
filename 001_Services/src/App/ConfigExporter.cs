using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace App
{
	/// <summary>
	/// Writes the data source information report: a title, column headers, rows of label and values,
	/// separators and usage bars, as plain text aligned in columns.
	/// </summary>
	public static class ConfigExporter
	{
		private const int LabelWidth = 32;
		private const int ValueWidth = 28;
		private const int BarWidth = 20;

		#region Sections

		/// <summary>Writes the title of a section.</summary>
		public static void AddHeader(StringBuilder builder, string title, string id)
		{
			AppendTitle(builder, title, id);
		}

		/// <summary>Writes the title of a section.</summary>
		public static void AppendTitle(StringBuilder builder, string title, string id)
		{
			if (builder == null)
			{
				return;
			}
			string text = string.IsNullOrEmpty(title) ? id ?? string.Empty : title;
			builder.AppendLine(text);
			builder.AppendLine(new string('=', Math.Max(text.Length, 1)));
		}

		/// <summary>Writes the column headers of a section.</summary>
		public static void AddColumnHeaders(StringBuilder builder, string column1, string column2, string column3, string column4)
		{
			AppendHeader(builder, column1, column2, column3, column4);
		}

		/// <summary>Writes the column headers of a section.</summary>
		public static void AppendHeader(StringBuilder builder, string column1, string column2, string column3, string column4)
		{
			WriteRow(builder, column1, column2, column3, column4);
			AddSeparator(builder, 4);
		}

		/// <summary>Writes the end of a section.</summary>
		public static void AddFooter(StringBuilder builder)
		{
			AppendFooter(builder);
		}

		/// <summary>Writes the end of a section.</summary>
		public static void AppendFooter(StringBuilder builder)
		{
			if (builder != null)
			{
				builder.AppendLine();
			}
		}

		/// <summary>Writes a separator line across some columns.</summary>
		public static void AddSeparator(StringBuilder builder, int columns)
		{
			if (builder == null)
			{
				return;
			}
			int width = LabelWidth + Math.Max(0, columns - 1) * ValueWidth;
			builder.AppendLine(new string('-', width));
		}

		#endregion

		#region Rows

		/// <summary>Writes a row: a label and its value.</summary>
		public static void AddInformation(StringBuilder builder, string label, object value, object detail)
		{
			WriteRow(builder, label, Format(value), Format(detail), null);
		}

		/// <summary>Writes a row: a label and up to four values.</summary>
		public static void AddInformation(StringBuilder builder, string label, object value1, object value2, object value3, object value4)
		{
			WriteRow(builder, label, Format(value1), Format(value2), Format(value3), Format(value4));
		}

		/// <summary>Writes a row: a label and its value.</summary>
		public static void AppendRow(StringBuilder builder, string label, object value, object detail)
		{
			AddInformation(builder, label, value, detail);
		}

		/// <summary>Writes a row: a label and up to four values.</summary>
		public static void AppendRow(StringBuilder builder, string label, object value1, object value2, object value3, object value4)
		{
			AddInformation(builder, label, value1, value2, value3, value4);
		}

		/// <summary>Writes a usage bar: a label, a bar filled to a percentage, and a text.</summary>
		public static void AddProgressBarInformation(StringBuilder builder, string label, double percent, string text)
		{
			if (double.IsNaN(percent) || double.IsInfinity(percent))
			{
				percent = 0;
			}
			percent = Math.Max(0, Math.Min(100, percent));
			int filled = (int)Math.Round(percent * BarWidth / 100.0);
			string bar = "[" + new string('#', filled) + new string('.', BarWidth - filled) + "] " + percent.ToString("0", CultureInfo.InvariantCulture) + "%";
			WriteRow(builder, label, bar, text, null);
		}

		#endregion

		#region Report

		/// <summary>Gets the report of a data source: its name, type, identifier and state.</summary>
		public static string GetDataSourceDetails(DataSourceBase dataSource)
		{
			if (dataSource == null)
			{
				return string.Empty;
			}
			StringBuilder builder = new StringBuilder();
			AppendTitle(builder, dataSource.Name, dataSource.ID.ToString());
			AppendRow(builder, "Type", dataSource.DataSourceType, null);
			AppendRow(builder, "ID", dataSource.ID.ToString().ToUpperInvariant(), null);
			AppendRow(builder, "Read only", dataSource.IsReadOnly, null);
			AppendRow(builder, "Offline mode", dataSource.OfflineMode, null);
			AppendRow(builder, "Caching", dataSource.CachingType, null);
			AppendRow(builder, "Repository", ConnectionIdentity.RepositoryName, null);
			AppendFooter(builder);
			return builder.ToString();
		}

		#endregion

		private static string Format(object value)
		{
			if (value == null)
			{
				return null;
			}
			if (value is bool)
			{
				return (bool)value ? "Yes" : "No";
			}
			IFormattable formattable = value as IFormattable;
			return formattable != null ? formattable.ToString(null, CultureInfo.CurrentCulture) : value.ToString();
		}

		private static void WriteRow(StringBuilder builder, string label, params string[] values)
		{
			if (builder == null)
			{
				return;
			}
			StringBuilder line = new StringBuilder((label ?? string.Empty).PadRight(LabelWidth));
			List<string> cells = new List<string>(values);
			while (cells.Count > 0 && string.IsNullOrEmpty(cells[cells.Count - 1]))
			{
				cells.RemoveAt(cells.Count - 1);
			}
			foreach (string cell in cells)
			{
				line.Append(' ').Append((cell ?? string.Empty).PadRight(ValueWidth));
			}
			builder.AppendLine(line.ToString().TrimEnd());
		}
	}
}
