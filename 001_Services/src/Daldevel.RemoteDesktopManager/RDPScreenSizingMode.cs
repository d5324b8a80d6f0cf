namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// How a remote desktop screen is sized.
	/// </summary>
	public enum RDPScreenSizingMode
	{
		SmartSizing = 0,
		UseConnectionSettings = 1
	}
}
