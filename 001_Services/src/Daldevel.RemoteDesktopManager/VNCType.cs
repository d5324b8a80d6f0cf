namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// VNC application an entry opens with.
	/// </summary>
	public enum VNCType
	{
		Default = 0
	}
}
