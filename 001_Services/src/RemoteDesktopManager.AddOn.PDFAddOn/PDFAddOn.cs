using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn.PDFAddOn
{
	/// <summary>
	/// The PDF Document session add-on: opens PDF documents with the desktop's PDF viewer.
	/// </summary>
	public class PDFAddOn : ProgramSessionAddOn
	{
		/// <summary>The identifier of the add-on.</summary>
		public static string ADDON_ID = "2B9E4F7C-8D1A-4E63-B5C0-6A7D3E2F1B22";

		/// <summary>
		/// Initializes the add-on.
		/// </summary>
		public PDFAddOn()
			: base(ADDON_ID, "PDF Document", "Opens PDF documents with the desktop's PDF viewer.")
		{
		}

		/// <summary>Builds the command line that opens the session.</summary>
		protected override ProcessStartInfo CreateStartInfo(AddOnParameters p)
		{
			return OpenWithDesktop(p.Host);
		}
	}
}
