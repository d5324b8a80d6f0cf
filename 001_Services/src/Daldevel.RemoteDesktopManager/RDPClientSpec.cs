namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Remote desktop client version.
	/// </summary>
	public enum RDPClientSpec
	{
		_6_1 = 0,
		_6_2 = 1
	}
}
