namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Kind of remote desktop host.
	/// </summary>
	public enum RDPType
	{
		Azure = 0,
		HyperV = 1
	}
}
