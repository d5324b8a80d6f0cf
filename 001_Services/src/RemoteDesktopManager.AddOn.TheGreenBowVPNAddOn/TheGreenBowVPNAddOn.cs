using System;
using System.Diagnostics;
using App;

namespace RemoteDesktopManager.AddOn.TheGreenBowVPNAddOn
{
	/// <summary>
	/// The TheGreenBow VPN add-on: opens and closes IPsec tunnels of the TheGreenBow client by name.
	/// </summary>
	public class TheGreenBowVPNAddOn : BaseVPNAddOn3
	{
		/// <summary>The identifier of the add-on.</summary>
		public static string ADDON_ID = "4D7A2B9E-5C1F-4E3A-8B6D-0A9C1E2F3D88";

		private const string Program = "vpnconf";

		/// <summary>Gets the description of the add-on.</summary>
		public override string AddOnDescription
		{
			get { return "Opens and closes the IPsec tunnels of the TheGreenBow VPN client."; }
		}

		/// <summary>Gets the identifier of the add-on.</summary>
		public override Guid AddOnID
		{
			get { return new Guid(ADDON_ID); }
		}

		/// <summary>Gets the name of the add-on.</summary>
		public override string Name
		{
			get { return "TheGreenBow VPN"; }
		}

		/// <summary>Gets whether the VPN uses credentials.</summary>
		public override bool SupportCredentials
		{
			get { return true; }
		}

		/// <summary>Opens the tunnel named in the parameters.</summary>
		public override OpenResult2 Open(string parameters)
		{
			AddOnParameters values = AddOnParameters.FromXml(parameters);
			if (string.IsNullOrEmpty(values.Host))
			{
				return null;
			}
			Process process = ClientLauncher.Launch(new ProcessStartInfo(Program, "/open:" + ClientLauncher.QuoteArgument(values.Host)) { UseShellExecute = false });
			return new OpenResult2(Daldevel.RemoteDesktopManager.VPNApplication.AddOn, AddOnID.ToString(), values.Host, null, process != null);
		}

		/// <summary>Closes a tunnel.</summary>
		public override bool Close(string vpnName, string parameters)
		{
			string name = string.IsNullOrEmpty(vpnName) ? AddOnParameters.FromXml(parameters).Host : vpnName;
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			Process process = ClientLauncher.Launch(new ProcessStartInfo(Program, "/close:" + ClientLauncher.QuoteArgument(name)) { UseShellExecute = false });
			return process != null;
		}

		/// <summary>Reads the tunnel name from the parameters.</summary>
		public override string GetHost(string parameters)
		{
			return AddOnParameters.FromXml(parameters).Host;
		}

		/// <summary>Reads the user name from the parameters.</summary>
		public override string GetUserName(string parameters)
		{
			return AddOnParameters.FromXml(parameters).UserName;
		}

		/// <summary>Reads the password from the parameters.</summary>
		public override string GetPassword(string parameters)
		{
			return AddOnParameters.FromXml(parameters).Password;
		}

		/// <summary>Writes the tunnel name into the parameters.</summary>
		public override string SetHost(string parameters, string host)
		{
			return AddOnParameters.Change(parameters, values => values.Host = host);
		}

		/// <summary>Writes the user name into the parameters.</summary>
		public override string SetUserName(string parameters, string userName)
		{
			return AddOnParameters.Change(parameters, values => values.UserName = userName);
		}

		/// <summary>Writes the password into the parameters.</summary>
		public override string SetPassword(string parameters, string password)
		{
			return AddOnParameters.Change(parameters, values => values.Password = password);
		}
	}
}
