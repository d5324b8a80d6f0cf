// Stand-in for macOS LocalAuthentication: the authentication policies, with the Cocoa values.
namespace LocalAuthentication
{
	/// <summary>
	/// How the device owner is authenticated.
	/// </summary>
	public enum LAPolicy : long
	{
		DeviceOwnerAuthenticationWithBiometrics = 1,
		DeviceOwnerAuthentication = 2,
	}
}
