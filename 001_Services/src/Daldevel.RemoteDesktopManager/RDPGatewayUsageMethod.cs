namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// When a remote desktop gateway is used.
	/// </summary>
	public enum RDPGatewayUsageMethod
	{
		Default = 0,
		AutomaticallyDetectRDGatewaySettings = 1,
		Custom = 2,
		Detect = 3,
		Direct = 4,
		Disabled = 5,
		Required = 6
	}
}
