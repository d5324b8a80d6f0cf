using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn.OfficeAddOn
{
	/// <summary>
	/// The Office Document session add-on: opens Word, Excel and PowerPoint documents with LibreOffice.
	/// </summary>
	public class OfficeAddOn : ProgramSessionAddOn
	{
		/// <summary>The identifier of the add-on.</summary>
		public static string ADDON_ID = "7D1C6E2A-4B0F-4C55-9A3E-0C2F5B8E9A11";

		/// <summary>
		/// Initializes the add-on.
		/// </summary>
		public OfficeAddOn()
			: base(ADDON_ID, "Office Document", "Opens Word, Excel and PowerPoint documents with LibreOffice.")
		{
		}

		/// <summary>Builds the command line that opens the session.</summary>
		protected override ProcessStartInfo CreateStartInfo(AddOnParameters p)
		{
			return Command("libreoffice", p.Arguments, p.Host);
		}
	}
}
