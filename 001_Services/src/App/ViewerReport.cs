using System;

namespace App
{
	/// <summary>
	/// The user's settings of a report: the style sheet it is shown with.
	/// </summary>
	public class ViewerReport
	{
		/// <summary>Gets or sets the ID of the report.</summary>
		public Guid ReportID { get; set; }

		/// <summary>Gets or sets the style sheet file (macros such as ~ and environment variables are expanded).</summary>
		public string CssFilename { get; set; }
	}
}
