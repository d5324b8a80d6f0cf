namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Direction of an SSH port forward.
	/// </summary>
	public enum PortForwardMode
	{
		Dynamic = 0,
		Local = 1,
		Remote = 2
	}
}
