using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn.VisioAddOn
{
	/// <summary>
	/// The Visio Diagram session add-on: opens Visio diagrams with LibreOffice Draw.
	/// </summary>
	public class VisioAddOn : ProgramSessionAddOn
	{
		/// <summary>The identifier of the add-on.</summary>
		public static string ADDON_ID = "5E3A1C9B-2F4D-4A7E-8C61-9B0D2E4F3C33";

		/// <summary>
		/// Initializes the add-on.
		/// </summary>
		public VisioAddOn()
			: base(ADDON_ID, "Visio Diagram", "Opens Visio diagrams with LibreOffice Draw.")
		{
		}

		/// <summary>Builds the command line that opens the session.</summary>
		protected override ProcessStartInfo CreateStartInfo(AddOnParameters p)
		{
			return Command("libreoffice", "--draw", p.Host);
		}
	}
}
