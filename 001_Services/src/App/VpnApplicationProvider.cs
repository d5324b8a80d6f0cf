using Daldevel.RemoteDesktopManager;

namespace App
{
	/// <summary>
	/// The <see cref="ConnectionTypeFactory{TKey, THandler}"/> of the VPN applications, registered at the start.
	/// </summary>
	public sealed class VpnApplicationProvider : RegistryConnectionTypeFactory<VPNApplication, VpnApplicationDescriptor>
	{
	}
}
