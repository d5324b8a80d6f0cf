namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// What is done to power the host on before a session opens.
	/// </summary>
	public enum BeforeConnectionPowerOnMode
	{
		None = 0,
		PowerOnAfterPromptMessage = 1
	}
}
