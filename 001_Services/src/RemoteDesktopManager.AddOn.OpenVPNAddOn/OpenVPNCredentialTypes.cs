namespace RemoteDesktopManager.AddOn.OpenVPNAddOn
{
	/// <summary>
	/// Kind of credentials an OpenVPN connection sends.
	/// </summary>
	public enum OpenVPNCredentialTypes
	{
		Pem = 0,
		UserPass = 1
	}
}
