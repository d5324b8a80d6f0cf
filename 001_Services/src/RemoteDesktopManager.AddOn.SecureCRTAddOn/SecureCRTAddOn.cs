using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn.SecureCRTAddOn
{
	/// <summary>
	/// The SecureCRT session add-on: opens SSH sessions with VanDyke SecureCRT.
	/// </summary>
	public class SecureCRTAddOn : ProgramSessionAddOn
	{
		/// <summary>The identifier of the add-on.</summary>
		public static string ADDON_ID = "6A2E9C4F-3D7B-4E1A-9F8C-2B5D0E6A1C66";

		/// <summary>
		/// Initializes the add-on.
		/// </summary>
		public SecureCRTAddOn()
			: base(ADDON_ID, "SecureCRT", "Opens SSH sessions with VanDyke SecureCRT.")
		{
		}

		/// <summary>Builds the command line that opens the session.</summary>
		protected override ProcessStartInfo CreateStartInfo(AddOnParameters p)
		{
			return Command("SecureCRT", "/SSH2", string.IsNullOrEmpty(p.UserName) ? null : "/L", p.UserName, p.Port > 0 ? "/P" : null, p.Port > 0 ? p.Port.ToString() : null, p.Arguments, p.Host);
		}
	}
}
