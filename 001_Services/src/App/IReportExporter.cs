using System;
using System.Collections.Generic;
using System.Text;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;

namespace App
{
	/// <summary>
	/// Builds the HTML report of entries and its parts.
	/// </summary>
	public interface IReportExporter
	{
		/// <summary>Builds the HTML document of entries.</summary>
		string ExportConnections(List<Connection> connections, string title, HtmlExportOptions options);

		/// <summary>Gets the HTML of an entry image.</summary>
		string ExportToHtml(ImageResource image, string name, HtmlExportMode mode, HtmlExportAppearance appearance);

		/// <summary>Formats a table cell.</summary>
		string BuildReportPath(string text, string link, string style);

		/// <summary>Gets an entry's image name, or the default.</summary>
		string GetConnectionLabel(Connection connection, string defaultValue);

		/// <summary>Formats a link line.</summary>
		string FormatReportLine(string text, string link, string style, bool encode = true);

		/// <summary>Encrypts the HTML when the options hold a password.</summary>
		string FormatEntry(string data, HtmlExportOptions options);

		/// <summary>Formats a text row.</summary>
		string EncodeValue(string text, string style);

		/// <summary>Formats a date (empty when none).</summary>
		string FormatDate(DateTime? value);

		/// <summary>Appends a section when its content is not empty.</summary>
		void AppendIfNotEmpty(StringBuilder content, string name, string id, StringBuilder builder);

		/// <summary>Appends a section end.</summary>
		void AppendSeparator(bool isSection, StringBuilder builder);

		/// <summary>Appends a section start.</summary>
		void AppendHeader(string name, string id, bool isSection, StringBuilder builder);

		/// <summary>Appends a field when its value is not empty.</summary>
		void AppendRow(string text, string value, string style, StringBuilder builder, bool encode = true);

		/// <summary>Appends a text row.</summary>
		void AppendFooter(string text, string link, string style, StringBuilder builder);
	}
}
