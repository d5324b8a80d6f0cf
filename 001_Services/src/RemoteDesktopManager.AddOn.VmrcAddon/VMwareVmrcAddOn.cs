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

		/// <summary>Gets the description of the add-on.</summary>
		public override string AddOnDescription
		{
			get { return "Opens the console of a VMware virtual machine with VMware Remote Console."; }
		}

		/// <summary>Gets the identifier of the add-on.</summary>
		public override Guid AddOnID
		{
			get { return new Guid(ADDON_ID); }
		}

		/// <summary>Gets the name of the add-on.</summary>
		public override string Name
		{
			get { return "VMware Remote Console"; }
		}

		/// <summary>Builds the command line that opens the session.</summary>
		protected override ProcessStartInfo CreateStartInfo(AddOnParameters p)
		{
			if (string.IsNullOrEmpty(p.Host))
			{
				return null;
			}
			return Command("vmrc", p.Arguments, string.IsNullOrEmpty(p.Host) ? null : "vmrc://" + (string.IsNullOrEmpty(p.UserName) ? string.Empty : Uri.EscapeDataString(p.UserName) + "@") + p.Host + (p.Port > 0 ? ":" + p.Port : string.Empty));
		}
	}
}
