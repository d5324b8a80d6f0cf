namespace Daldevel.RemoteDesktopManager.Business.Results
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using App;
	using Daldevel.RemoteDesktopManager.Business;

	/// <summary>
	/// A report of the entries, identified by its ID (the reports are listed by <see cref="ReportRegistry"/>);
	/// also formats texts that carry an identifier (such as the head of a report).
	/// </summary>
	public abstract class IdentityInfo
	{
		/// <summary>
		/// Puts an identifier in a template, where "{0}" stands.
		/// </summary>
		/// <param name="template">The template.</param>
		/// <param name="id">The identifier.</param>
		/// <returns>The text.</returns>
		public static string FormatWithId(string template, Guid id)
		{
			if (string.IsNullOrEmpty(template))
			{
				return string.Empty;
			}

			return string.Format(CultureInfo.InvariantCulture, template, id.ToString());
		}

		/// <summary>Gets the ID of the report (its style sheet is found by it in the options).</summary>
		public abstract Guid ReportID { get; }

		/// <summary>Gets the name of the report, its title and the name of its file.</summary>
		public abstract string Name { get; }

		/// <summary>Gets whether the report is offered.</summary>
		public virtual bool IsEnabled
		{
			get { return true; }
		}

		/// <summary>Gets whether the report shows the state of each entry.</summary>
		protected virtual bool ShowState
		{
			get { return false; }
		}

		/// <summary>Gets or sets the folder the report is written to (the temporary folder when not set).</summary>
		public string Folder { get; set; }

		/// <summary>Gets the file the report was last written to.</summary>
		public string FileName { get; private set; }

		/// <summary>
		/// Writes (or rewrites) the report of the entries of the current data source as an HTML file, with the
		/// report's style sheet; true when written, false without a data source.
		/// </summary>
		public bool InstallOrUpdate()
		{
			DataSourceBase dataSource = ConnectionService2.CurrentDataSource;
			if (dataSource == null)
			{
				return false;
			}
			List<Connection> connections = (dataSource.GetConnections() ?? new Connection[0]).Where(c => c != null).ToList();
			HtmlExportOptions options = new HtmlExportOptions();
			options.IncludeConnectionPassword = false;
			options.ShowState = ShowState;
			string html = HtmlExporter.BuildHtmlDocument(connections, Name, options);
			string css = ReportRegistry.GetReportCss(ReportID);
			if (!string.IsNullOrEmpty(css))
			{
				string style = "<style>" + css + "</style>";
				int head = html.IndexOf("</head>", StringComparison.OrdinalIgnoreCase);
				html = head < 0 ? style + html : html.Insert(head, style);
			}
			string folder = string.IsNullOrEmpty(Folder) ? Path.GetTempPath() : Folder;
			Directory.CreateDirectory(folder);
			string fileName = Path.Combine(folder, Name + ".html");
			File.WriteAllText(fileName, html);
			FileName = fileName;
			return true;
		}
	}
}
