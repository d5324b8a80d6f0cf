using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn.VmrcAddon
{
	/// <summary>
	/// The VMware Remote Console session add-on: opens the console of a VMware virtual machine with VMware Remote Console.
	/// </summary>
	public class VMwareVmrcAddOn : ProgramSessionAddOn
	{
		/// <summary>The identifier of the add-on.</summary>
		public static string ADDON_ID = "3F6D8A2C-1B5E-4C9D-B2A4-7E0F1D3C5B55";

		/// <summary>
		/// Initializes the add-on.
		/// </summary>
		public VMwareVmrcAddOn()
			: base(ADDON_ID, "VMware Remote Console", "Opens the console of a VMware virtual machine with VMware Remote Console.")
		{
		}

		/// <summary>Builds the command line that opens the session.</summary>
		protected override ProcessStartInfo CreateStartInfo(AddOnParameters p)
		{
			return Command("vmrc", p.Arguments, "vmrc://" + (string.IsNullOrEmpty(p.UserName) ? string.Empty : Uri.EscapeDataString(p.UserName) + "@") + p.Host + (p.Port > 0 ? ":" + p.Port : string.Empty));
		}
	}
}
