namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How a VNC session is embedded.
	/// </summary>
	public enum VNCEmbeddedType
	{
		EmbeddedWindow = 0
	}
}
