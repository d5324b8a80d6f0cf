using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// Base of the VPN types opened with openconnect:
	/// <c>openconnect [--protocol={Protocol}] [--user={UserName}] {VPN}</c>.
	/// </summary>
	public abstract class OpenConnectVpnDescriptor : VpnApplicationDescriptor
	{
		private readonly string protocol;

		/// <summary>
		/// Initializes a descriptor for a VPN application and sub type.
		/// </summary>
		/// <param name="application">The VPN application.</param>
		/// <param name="subType">The sub type (empty for the plain application).</param>
		/// <param name="name">The display name.</param>
		/// <param name="protocol">The openconnect protocol (null for its default, Cisco AnyConnect).</param>
		protected OpenConnectVpnDescriptor(VPNApplication application, string subType, string name, string protocol)
			: base(application, subType, name)
		{
			this.protocol = protocol;
		}

		/// <summary>Creates the client that opens the VPNs of the type.</summary>
		public override VpnClient GetVPNClient()
		{
			return new VpnClient(Application, ApplicationSubType, c => Command("openconnect", string.IsNullOrEmpty(protocol) ? null : "--protocol=" + protocol, string.IsNullOrEmpty(VpnUser(c)) ? null : "--user=" + VpnUser(c), VpnName(c)), null);
		}
	}
}
