namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Whether gateway settings come from the profile.
	/// </summary>
	public enum RDPGatewayProfileUsageMethod
	{
		Default = 0,
		DefineTheseSettings = 1,
		None = 2,
		Required = 3
	}
}
