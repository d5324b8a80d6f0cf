namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Web browser an entry opens in.
	/// </summary>
	public enum WebBrowserApplication
	{
		Default = 0,
		Chrome,
		Edge,
		Opera
	}
}
