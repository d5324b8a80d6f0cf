using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// A VPN profile known to a VPN application on this machine.
	/// </summary>
	public class VpnItem
	{
		/// <summary>
		/// Initializes a profile.
		/// </summary>
		public VpnItem(VPNApplication application, string applicationSubType, string name)
		{
			Application = application;
			ApplicationSubType = applicationSubType ?? string.Empty;
			Name = name;
		}

		/// <summary>Gets the VPN application.</summary>
		public VPNApplication Application { get; private set; }

		/// <summary>Gets the sub type of the VPN application.</summary>
		public string ApplicationSubType { get; private set; }

		/// <summary>Gets the profile's name.</summary>
		public string Name { get; private set; }

		/// <summary>Returns the profile's name.</summary>
		public override string ToString()
		{
			return Name;
		}
	}
}
