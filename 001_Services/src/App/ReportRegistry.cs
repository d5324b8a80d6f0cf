/*
 * Holds a fixed list of three report objects, created once by the static constructor, exposes it
 * as array copies of all or only the enabled reports, and finds a report by ID. GetReportCss reads
 * the CSS file configured for a report ID in the current options.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;

namespace App
{
	public static class ReportRegistry
	{
		private static readonly List<IdentityInfo> _reports;

		/// <summary>
		/// Installs or updates whatever report the dialogs layer returns; a null selection does
		/// nothing.
		/// </summary>
		public static void RunSelectedReport()
		{
			IdentityInfo selectedReport = Diagnostics2.Dialogs.GetTerminalEmbeddedViewer();
			if (selectedReport != null)
			{
				bool flag = selectedReport.InstallOrUpdate();
			}
		}
		public static IdentityInfo[] EnabledReports
		{
			get
			{
				// IsEnabled is checked on every call, so the result follows each report's state at
				// the time of the call.
				return (from c in _reports
				where c.IsEnabled
				select c).ToArray<IdentityInfo>();
			}
		}

		public static IdentityInfo[] AllReports
		{
			get
			{
				return _reports.ToArray();
			}
		}

		public static string GetReportCss(Guid reportID)
		{
			if (reportID == Guid.Empty)
			{
				return string.Empty;
			}

			string text = null;
			// Takes the first configured entry with a matching ID; macros in its file name are
			// resolved before the existence check.
			foreach (ViewerReport viewerReport in OptionManager.CurrentOption.ReportsArray)
			{
				if (viewerReport.ReportID == reportID)
				{
					text = PathNormalizer.ResolveMacro(viewerReport.CssFilename);
					break;
				}
			}
			// No matching entry, an empty file name or a missing file all yield an empty string
			// rather than null.
			if (string.IsNullOrEmpty(text) || !File.Exists(text))
			{
				return string.Empty;
			}
			return File.ReadAllText(text);
		}
		/// <summary>
		/// Returns null when no report has the given ID.
		/// </summary>
		public static IdentityInfo FindReport(Guid reportID)
		{
			foreach (IdentityInfo report in ReportRegistry._reports)
			{
				if (report.ReportID == reportID)
				{
					return report;
				}
			}
			return null;
		}

		static ReportRegistry()
		{
			ReportRegistry._reports = new List<IdentityInfo>();
			ReportRegistry.InitializeReports();
		}

		private static void InitializeReports()
		{
			ReportRegistry._reports.Add(new DefaultReport());
			ReportRegistry._reports.Add(new SummaryReport());
			ReportRegistry._reports.Add(new DetailReport());
		}
	}
}
